using System.Windows.Forms;
using Microsoft.VisualBasic;

public class MessageBoxProvider : IMessageBoxProvider
{
	/// <summary>
	/// The answer's leading number; Cancel, an empty or a non-numeric answer gives 0.
	/// </summary>
	public double ShowInputBox(string message, string title, string defaultAmount)
	{
		return Conversion.Val(Interaction.InputBox(message, title, defaultAmount));
	}

	public void ShowMessageBox(string message)
	{
		MessageBox.Show(message);
	}
}
