/// <summary>
/// Abstracts prompting for a numeric amount and showing a plain message.
/// </summary>
public interface IMessageBoxProvider
{
    double ShowInputBox(string message, string title, string defaultAmount);
    void ShowMessageBox(string message);
}
