/*
 * Runs as a COM-visible hook that resets the cashout state left by earlier tender processing.
 * Process stores the session, then deletes the cashout-totals and totals-processed keys under the
 * local machine hive. It then blanks one session variable, whose index comes from a current-user
 * registry value. The registry editor, registry helper and logger are public fields, so they can
 * be replaced between construction and the call to Process.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using log4net;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.RMS.Interface.Utility;

[ComClass("C13B82D6-7F58-43a6-8B48-A30AB59FA9B5", "EC199D25-B3DE-4e8a-91F4-54CA1486E314", "0E9DA1F4-1005-4a7c-BA46-FDC6E06CB7C2")]
[Guid("C13B82D6-7F58-43a6-8B48-A30AB59FA9B5")]
[ComVisible(true)]
[ClassInterface(ClassInterfaceType.None)]
public class MivolinTerminalRMSClear : MivolinTerminalRMSClear._MivolinTerminalRMSClear
{
	public const string ClassId = "C13B82D6-7F58-43a6-8B48-A30AB59FA9B5";

	public const string InterfaceId = "EC199D25-B3DE-4e8a-91F4-54CA1486E314";

	public const string EventsId = "0E9DA1F4-1005-4a7c-BA46-FDC6E06CB7C2";

	public IRegistryEditor RegistryEditor;

	public IRegistryHelper RegistryHelper;

	public ILog Logger;

	private object _session;

	/// <summary>
	/// The NullLogger is only a placeholder until the container is built; the logger resolved from
	/// IoC then replaces it.
	/// </summary>
	public MivolinTerminalRMSClear()
	{
		Logger = new NullLogger();
		RegistryEditor = new RegistryEditor();
		RegistryHelper = new RegistryHelper();
		ContainerBuilder builder = new ContainerBuilder();
		IoC.Initialise(builder.Build());
		Logger = IoC.Resolve<ILog>();
	}

	/// <summary>
	/// Returns true whenever it reaches the end. Exceptions from the key deletions are not caught
	/// here and reach the caller.
	/// </summary>
	public bool Process(ref object Session)
	{
		Logger.InfoFormat("RMS: MivolinTerminalRMSClear.Process() Hook Received Call");
		// _session must be stored before ClearReceipts runs, because UpdateSessionVariable writes
		// through this field.
		_session = RuntimeHelpers.GetObjectValue(Session);
		RegistryEditor.DeleteLocalMachineRegistryKey(RegistryKeysVB.CASHOUT_TOTALS_REGISTRY_LOCATION);
		RegistryEditor.DeleteLocalMachineRegistryKey(RegistryKeysVB.TOTALS_PROCESSED_REGISTRY_LOCATION);
		ClearReceipts();
		Logger.InfoFormat("RMS: MivolinTerminalRMSClear.Process() Hook Successfully completed");
		return true;
	}

	private void ClearReceipts()
	{
		// A missing or unparsable value yields the default -1. Only indexes 1 to 10 are acted on:
		// a stored 3 sets Variable(3) to an empty string, while 0, -1 or 11 leave the session
		// untouched.
		int receiptOffsetIndex = Conversions.ToInteger(Math.Round(RegistryHelper.GetIntegerAmount(RegistryKeysVB.RMS_RECEIPT_VARIABLE, -1)));
		if (receiptOffsetIndex > 0 & receiptOffsetIndex < 11)
		{
			UpdateSessionVariable(receiptOffsetIndex, string.Empty);
		}
	}

	private void UpdateSessionVariable(int index, string value)
	{
		try
		{
			// First tries to assign Variable(index) as a property. If that late-bound set throws,
			// the catch calls Variable as a method with the same two arguments instead.
			NewLateBinding.LateSet(_session, null, "Variable", new object[2] { index, value }, null, null);
		}
		catch (Exception ex)
		{
			ProjectData.SetProjectError(ex);
			object[] arguments = new object[2] { index, value };
			bool[] copyback = new bool[2] { true, true };
			NewLateBinding.LateCall(_session, null, "Variable", arguments, null, null, copyback, true);
			if (copyback[0])
			{
				index = (int)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(arguments[0]), typeof(int));
			}
			if (copyback[1])
			{
				value = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(arguments[1]), typeof(string));
			}
			ProjectData.ClearProjectError();
		}
	}

	[ComVisible(true)]
	[Guid("EC199D25-B3DE-4e8a-91F4-54CA1486E314")]
	public interface _MivolinTerminalRMSClear
	{
		[DispId(1)]
		bool Process(ref object Session);
	}
}
