/*
 * Acts as the COM-visible tender hook. Process reloads two comma-separated tender lists from the
 * registry, gives the session to a resolved receipt handler, and passes the transaction's Tenders
 * to the multiple-tender processor. Whatever the outcome, it writes the tenders back. Only when
 * every tender succeeded does it add the per-tender cashout totals recorded in the registry to
 * those tenders and to the cash tender's AmountOut. SetupValues must run first in each call,
 * because the logging and the processor both read the lists it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using log4net;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.RMS.Interface;
using Mivolin.Terminal.Adapter.RMS.Interface.Utility;

[Guid("f4ad8e77-ecc7-4679-a1ad-f943ced6dc52")]
[ClassInterface(ClassInterfaceType.None)]
[ComVisible(true)]
[ComClass("f4ad8e77-ecc7-4679-a1ad-f943ced6dc52", "f9360fd4-9d9f-4571-85ea-13a94426f2ca", "923f879c-c95a-486b-8c87-fab6eb7daa00")]
public class MivolinTerminalRMSInterface : MivolinTerminalRMSInterface._MivolinTerminalRMSInterface
{
	public const string ClassId = "f4ad8e77-ecc7-4679-a1ad-f943ced6dc52";

	public const string InterfaceId = "f9360fd4-9d9f-4571-85ea-13a94426f2ca";

	public const string EventsId = "923f879c-c95a-486b-8c87-fab6eb7daa00";

	/// <summary>
	/// Public, so a caller can substitute implementations. MultipleTenderProcessor is only resolved
	/// from IoC when it is still null at Process time.
	/// </summary>
	public IMessageBoxProvider MessageBoxProvider;

	public IRegistryHelper RegistryHelper;

	public IMultipleTenderProcessor MultipleTenderProcessor;

	/// <summary>
	/// Both lists are rebuilt from the registry on every Process call, so registry edits take
	/// effect on the next transaction.
	/// </summary>
	private IList<string> _validTenderNames;

	private IList<string> _cashoutTurnedOn;

	private ILog Logger;

	private IReceiptHandler ReceiptHandler;

	/// <summary>
	/// Uses a NullLogger until the container is built, then resolves the logger, registry helper
	/// and message box provider from it.
	/// </summary>
	public MivolinTerminalRMSInterface()
	{
		Logger = new NullLogger();
		ContainerBuilder containerBuilder = new ContainerBuilder();
		IoC.Initialise(containerBuilder.Build());
		Logger = IoC.Resolve<ILog>();
		RegistryHelper = IoC.Resolve<IRegistryHelper>();
		MessageBoxProvider = IoC.Resolve<IMessageBoxProvider>();
	}

	public bool Process(ref object Session)
	{
		SetupValues(ref Session);
		LogHookCalled(RuntimeHelpers.GetObjectValue(Session));
		// The transaction is fetched once, but Tenders is read again before each step so that each
		// step sees the collection as last written back.
		object transaction = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(Session, null, "Transaction", new object[0], null, null, null));
		LogAllTenders(RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(transaction, null, "Tenders", new object[0], null, null, null)));
		object tenders = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(transaction, null, "Tenders", new object[0], null, null, null));
		// The processor gets the tenders by reference. The result is written back with
		// LateSetComplex even when processing failed, so partial changes still reach the
		// transaction.
		bool allTendersProcessedSuccessfully = MultipleTenderProcessor.ProcessAllTenders(ref tenders, _validTenderNames, _cashoutTurnedOn);
		NewLateBinding.LateSetComplex(transaction, null, "Tenders", new object[1] { RuntimeHelpers.GetObjectValue(tenders) }, null, null, true, false);
		// Recorded cashout is only folded into the tenders after a fully successful run.
		if (allTendersProcessedSuccessfully)
		{
			tenders = RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(transaction, null, "Tenders", new object[0], null, null, null));
			PutCashoutInTenders(ref tenders);
			NewLateBinding.LateSetComplex(transaction, null, "Tenders", new object[1] { RuntimeHelpers.GetObjectValue(tenders) }, null, null, true, false);
		}
		// Logs the tenders a second time so the log shows them after any changes were made.
		LogAllTenders(RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(transaction, null, "Tenders", new object[0], null, null, null)));
		LogResult(allTendersProcessedSuccessfully);
		// This flag is the value RMS receives from the hook.
		return allTendersProcessedSuccessfully;
	}

	private void SetTenderValidTenderNames()
	{
		// Names are lower-cased and trimmed; with no registry value the list holds just "mivolin".
		_validTenderNames = RegistryHelper.ConvertStringHiveToList(RegistryKeysVB.MIVOLIN_TENDERS_REGISTRY_LOCATION, "mivolin");
	}

	private void SetCashoutTurnedOn()
	{
		// With no registry value, the empty default splits into a single empty entry, so the list
		// holds one element, "".
		_cashoutTurnedOn = RegistryHelper.ConvertStringHiveToList(RegistryKeysVB.CASHOUT_TENDERS_REGISTRY_LOCATION, string.Empty);
	}

	private void PutCashoutInTenders(ref object tenders)
	{
		// Collects the cashout recorded for every non-cash tender. The sum is then added to the
		// cash tender's AmountOut.
		int totalCashoutAmount = 0;
		// Found before the loop; if no tender is described "cash", cashTender stays null and no
		// AmountOut is updated.
		object cashTender = RuntimeHelpers.GetObjectValue(GetTenderByDescription("CASH", ref tenders));
		// Example: a card tender with AmountIn 50 and a recorded cashout of 20 ends with AmountIn
		// 70, and the cash tender's AmountOut rises by 20.
		foreach (object tender in (IEnumerable)tenders)
		{
			// Compares the tender's Description case-insensitively, through a late-bound ToLower,
			// so the cash tender itself is skipped.
			if (Operators.ConditionalCompareObjectEqual(NewLateBinding.LateGet(NewLateBinding.LateGet(NewLateBinding.LateGet(tender, null, "Descriptor", new object[0], null, null, null), null, "Description", new object[0], null, null, null), null, "ToLower", new object[0], null, null, null), "cash", false))
			{
				continue;
			}
			// The registry value is named by the tender's Key. A missing or unreadable value gives
			// 0, which leaves that tender's AmountIn unchanged.
			int cashoutAmount = Conversions.ToInteger(Math.Round(RegistryHelper.GetIntegerAmount(RegistryKeysVB.CASHOUT_TOTALS_REGISTRY_LOCATION, Conversions.ToString(NewLateBinding.LateGet(tender, null, "Key", new object[0], null, null, null)), 0)));
			Logger.InfoFormat("RMS: Putting Cashout amount of ${0} in {1} Tender to go back to RMS", cashoutAmount, RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(NewLateBinding.LateGet(tender, null, "Descriptor", new object[0], null, null, null), null, "Description", new object[0], null, null, null)));
			NewLateBinding.LateSet(tender, null, "AmountIn", new object[1]
				{
					RuntimeHelpers.GetObjectValue(Operators.AddObject(NewLateBinding.LateGet(tender, null, "AmountIn", new object[0], null, null, null), cashoutAmount))
				}, null, null);
			// The checked addition throws on overflow instead of wrapping.
			totalCashoutAmount = checked(totalCashoutAmount + cashoutAmount);
		}
		// Any AmountIn increases made in the loop remain in place even when this early return is
		// taken.
		if (cashTender == null)
		{
			return;
		}
		Logger.InfoFormat("RMS: Putting Cashout amount of ${0} in Cash Tender to go back to RMS", totalCashoutAmount);
		NewLateBinding.LateSet(cashTender, null, "AmountOut", new object[1]
			{
				RuntimeHelpers.GetObjectValue(Operators.AddObject(NewLateBinding.LateGet(cashTender, null, "AmountOut", new object[0], null, null, null), totalCashoutAmount))
			}, null, null);
		Logger.InfoFormat("RMS: Cash Tender AmountOut is now ${0}", RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(cashTender, null, "AmountOut", new object[0], null, null, null)));
	}

	/// <summary>
	/// Performs a linear, case-insensitive search on Descriptor.Description. It returns the first
	/// match, or null when there is none.
	/// </summary>
	private object GetTenderByDescription(string tenderName, ref object tenders)
	{
		object returnTender = null;
		foreach (object item in (IEnumerable)tenders)
		{
			if (Operators.ConditionalCompareObjectEqual(tenderName.ToLower(), NewLateBinding.LateGet(NewLateBinding.LateGet(NewLateBinding.LateGet(item, null, "Descriptor", new object[0], null, null, null), null, "Description", new object[0], null, null, null), null, "ToLower", new object[0], null, null, null), false))
			{
				returnTender = RuntimeHelpers.GetObjectValue(item);
				break;
			}
		}
		return returnTender;
	}

	[CoverageEx]
	private void SetupValues(ref object session)
	{
		// Both lists are loaded before the processor is resolved, and both are used later in
		// Process.
		SetTenderValidTenderNames();
		SetCashoutTurnedOn();
		if (MultipleTenderProcessor == null)
		{
			MultipleTenderProcessor = IoC.Resolve<IMultipleTenderProcessor>();
		}
		// A receipt handler is resolved on each call and given the current session.
		IReceiptHandler receiptHandler = IoC.Resolve<IReceiptHandler>();
		receiptHandler.Session = RuntimeHelpers.GetObjectValue(session);
	}

	/// <summary>
	/// Reads _validTenderNames and _cashoutTurnedOn, so SetupValues must have run beforehand.
	/// </summary>
	private void LogHookCalled(object Session)
	{
		Logger.InfoFormat("RMS: Hook Received Call - Transaction TotalDue: {0}", RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(NewLateBinding.LateGet(Session, null, "Transaction", new object[0], null, null, null), null, "TotalDue", new object[0], null, null, null)));
		Logger.InfoFormat("RMS: Tenders To Process: {0}", ListToCommaString(_validTenderNames));
		Logger.InfoFormat("RMS: Tenders To Ask For Cashout On: {0}", ListToCommaString(_cashoutTurnedOn));
	}

	private void LogAllTenders(object tenders)
	{
		Logger.InfoFormat("RMS: All Tenders listed Below:");
		foreach (object tender in (IEnumerable)tenders)
		{
			Logger.InfoFormat("RMS: Tender Info Desc: {0}, Key: {1}, AmountIn: {2}, AmountOut: {3}", RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(NewLateBinding.LateGet(tender, null, "Descriptor", new object[0], null, null, null), null, "Description", new object[0], null, null, null)), RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(tender, null, "Key", new object[0], null, null, null)), RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(tender, null, "AmountIn", new object[0], null, null, null)), RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(tender, null, "AmountOut", new object[0], null, null, null)));
		}
		Logger.InfoFormat("RMS: All Tenders list finished");
	}

	/// <summary>
	/// Example: ["mivolin", "visa"] builds "'mivolin', 'visa', ", which the final trims reduce to
	/// "'mivolin', 'visa'". An empty list gives an empty string.
	/// </summary>
	public static string ListToCommaString(IList<string> tenderNames)
	{
		string result = string.Empty;
		foreach (string item in tenderNames)
		{
			result += "'" + item + "', ";
		}
		return result.Trim().Trim(',');
	}

	private void LogResult(bool result)
	{
		Logger.InfoFormat("RMS: Hook returning {0} back to RMS", result);
	}

	/// <summary>
	/// COM clients call Process through dispatch id 1 on this interface.
	/// </summary>
	[Guid("f9360fd4-9d9f-4571-85ea-13a94426f2ca")]
	[ComVisible(true)]
	public interface _MivolinTerminalRMSInterface
	{
		[DispId(1)]
		bool Process(ref object Session);
	}

}
