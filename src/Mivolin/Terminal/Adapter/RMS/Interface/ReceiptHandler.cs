using System;
using System.Linq;
using Microsoft.VisualBasic.CompilerServices;
using Mivolin.Integ.Domain;
using Mivolin.Terminal.Adapter.RMS.Interface.Utility;

public class ReceiptHandler : IReceiptHandler
{
	private readonly IRegistryHelper _registryHelper;

	private object _session;

	public object Session { set => _session = value; }

	public ReceiptHandler(IRegistryHelper registryHelper)
	{
		_registryHelper = registryHelper;
	}

	/// <summary>
	/// Writes the receipts into the session variable whose index (1 to 10) the registry gives, as
	/// MivolinTerminalRMSClear clears it; without a valid index nothing is written. All of the
	/// transaction's receipts, or only the last one, as Receipt.IncludeAllReceipts says.
	/// </summary>
	public void PutReceiptsInSession(Transaction transaction)
	{
		int index = Conversions.ToInteger(Math.Round(_registryHelper.GetIntegerAmount(RegistryKeysVB.RMS_RECEIPT_VARIABLE, -1)));
		if (index < 1 || index > 10 || transaction.Receipts.Count == 0)
		{
			return;
		}
		var receipts = _registryHelper.IsRegistryLocationTurnedOn(RegistryKeysVB.RMS_RECEIPT_INCLUDE_ALL, "False")
			? transaction.Receipts
			: transaction.Receipts.Skip(transaction.Receipts.Count - 1);
		object[] arguments = { index, string.Join(Environment.NewLine, receipts.Select(receipt => receipt.Text)) };
		try
		{
			NewLateBinding.LateSet(_session, null, "Variable", arguments, null, null);
		}
		catch (Exception)
		{
			NewLateBinding.LateCall(_session, null, "Variable", arguments, null, null, null, true);
		}
	}
}
