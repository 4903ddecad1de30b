/*
 * Decides for each tender whether to skip it, reject it, buy through the terminal manager or
 * refund through it. Amounts are read in dollars and converted to cents (times 100) before they
 * reach TTAManager. A purchase can prompt for a whole-dollar cashout, which is sent as cents
 * alongside the purchase total. After a successful purchase the cashout is recorded in dollars
 * under the tender's Key, where the interface hook later reads it back.
 */
using System;
using System.Runtime.CompilerServices;
using log4net;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.RMS.Interface;
using Mivolin.Terminal.Adapter.RMS.Interface.Utility;

public class TenderProcessor : ITenderProcessor
{
	public IRegistryHelper _registryHelper;

	public IMessageBoxProvider MessageBoxProvider;

	public ITTAManager TTAManager;

	private int _amountFromPreviousTries;

	private ILog Logger;

	/// <summary>
	/// Write-only, so tests or callers can replace the default NullLogger.
	/// </summary>
	public ILog LoggerProperty { [CoverageExAttribute] set => Logger = value; }

	public TenderProcessor(IMessageBoxProvider messageBoxProvider, ITTAManager mivolinManager, IRegistryHelper registryHelper)
	{
		_amountFromPreviousTries = 0;
		Logger = new NullLogger();
		MessageBoxProvider = messageBoxProvider;
		TTAManager = mivolinManager;
		_registryHelper = registryHelper;
	}

	/// <summary>
	/// Cases: AmountIn and AmountOut both 0 returns true without calling the manager; both above 0
	/// is rejected with false; a positive AmountIn buys; anything else refunds AmountOut.
	/// </summary>
	public bool ProcessTender(ref object tender, bool cashoutTurnedOn)
	{
		double amountIn;
		double amountOut;
		bool result;

		// Example: an AmountIn of 12.34 dollars becomes 1234 cents.
		amountIn = Conversions.ToDouble(NewLateBinding.LateGet(tender, null, "AmountIn", new object[0], null, null, null)) * 100.0;
		amountOut = Conversions.ToDouble(NewLateBinding.LateGet(tender, null, "AmountOut", new object[0], null, null, null)) * 100.0;
		// The zero check uses the raw tender values, not the scaled cents.
		var tenderAmountsAreZero = Operators.AndObject(Operators.CompareObjectEqual(NewLateBinding.LateGet(tender, null, "AmountIn", new object[0], null, null, null), 0, false), Operators.CompareObjectEqual(NewLateBinding.LateGet(tender, null, "AmountOut", new object[0], null, null, null), 0, false));
		if (Conversions.ToBoolean(tenderAmountsAreZero))
		{
			return true;
		}
		if (Conversions.ToBoolean(TenderAmountsInvalid(RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(tender, null, "AmountIn", new object[0], null, null, null)), RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(tender, null, "AmountOut", new object[0], null, null, null)))))
		{
			Logger.InfoFormat("RMS: Tender Invalid Desc: {0}, Key: {1} AmountIn: {2}, AmountOut: {3}", RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(NewLateBinding.LateGet(tender, null, "Descriptor", new object[0], null, null, null), null, "Description", new object[0], null, null, null)), RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(tender, null, "Key", new object[0], null, null, null)), RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(tender, null, "AmountIn", new object[0], null, null, null)), RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(tender, null, "AmountOut", new object[0], null, null, null)));
			return false;
		}
		// The decision uses the rounded cents: an AmountIn of 0.004 becomes 0.4, rounds to 0, and
		// takes the refund path.
		var tenderIsPurchase = TenderIsPurchase(Conversions.ToInteger(Math.Round(amountIn)));
		if (tenderIsPurchase)
		{
			result = PerformPurchase(ref tender, cashoutTurnedOn);
		}
		else
		{
			// Example: an AmountOut of 7.50 is refunded as 750 cents.
			result = TTAManager.Refund(amountOut);
		}
		return result;
	}

	private bool PerformPurchase(ref object tender, bool cashoutTurnedOn)
	{
		double totalAmount;
		int cashoutAmountCents;
		int cashoutAmount;
		bool tenderProcessedSuccessfully;

		// The purchase total does not include the cashout; the cashout is passed separately.
		totalAmount = Conversions.ToDouble(NewLateBinding.LateGet(tender, null, "AmountIn", new object[0], null, null, null)) * 100.0;
		cashoutAmountCents = 0;
		cashoutAmount = 0;
		if (cashoutTurnedOn)
		{
			// The entered amount is rounded to whole dollars with banker's rounding: 12.6 becomes
			// 13 and 12.5 becomes 12. It is then sent as 1300 or 1200 cents.
			cashoutAmount = Conversions.ToInteger(Math.Round(GetCashoutAmount(tender)));
			// The checked multiplication throws on overflow.
			cashoutAmountCents = checked(cashoutAmount * 100);
		}
		tenderProcessedSuccessfully = TTAManager.Purchase(totalAmount, cashoutAmountCents);
		// Records the cashout only when the purchase succeeded and cashout is positive. It stores
		// dollars, not cents.
		if (tenderProcessedSuccessfully & cashoutAmountCents > 0)
		{
			AddCashoutToRegistry(Conversions.ToString(NewLateBinding.LateGet(tender, null, "Key", new object[0], null, null, null)), cashoutAmount);
		}
		return tenderProcessedSuccessfully;

	}

	private double GetCashoutAmount(object tender)
	{
		string prompt = string.Format("Processing tender: {0}{1}Amount: ${2}{1}Please enter cashout amount", RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(NewLateBinding.LateGet(tender, null, "Descriptor", new object[0], null, null, null), null, "Description", new object[0], null, null, null)), Environment.NewLine, RuntimeHelpers.GetObjectValue(NewLateBinding.LateGet(tender, null, "AmountIn", new object[0], null, null, null)));
		// The input box opens with "0" filled in, so accepting it unchanged means no cashout.
		return MessageBoxProvider.ShowInputBox(prompt, "Mivolin Terminal Adapter", "0");
	}

	/// <summary>
	/// Returns a late-bound object rather than a bool. It is true only when both amounts are above
	/// 0.
	/// </summary>
	private object TenderAmountsInvalid(object amountIn, object amountOut)
	{
		return Operators.AndObject(Operators.CompareObjectGreater(amountIn, 0, false), Operators.CompareObjectGreater(amountOut, 0, false));
	}

	private bool TenderIsPurchase(int amountIn)
	{
		return amountIn > 0;
	}

	private void AddCashoutToRegistry(string tenderKey, double cashoutAmount)
	{
		_registryHelper.SetIntegerAmount(RegistryKeysVB.CASHOUT_TOTALS_REGISTRY_LOCATION, tenderKey, cashoutAmount);
	}
}
