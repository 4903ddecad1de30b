/*
 * Drives purchases and refunds through a synchronous terminal adapter, converting double amounts
 * to int before each call. Each returned transaction goes to the receipt handler first, so failed
 * transactions also reach the session, and only then is success judged by late-bound checks on the
 * result. The logger starts as a null logger and can be replaced through the write-only property.
 * The terminal is a public field created in the constructor, so callers may swap it before
 * calling.
 */
using System;
using log4net;
using Microsoft.VisualBasic.CompilerServices;
using Mivolin.Common.Utility;
using Mivolin.Integ;
using Mivolin.Integ.Domain;

public class TTAManager : ITTAManager
{
    public ITerminalAdapterSync MivolinTerminal;
    private ILog Logger;
    private IReceiptHandler _receiptHandler;

    public ILog LoggerProperty
    {
        [CoverageEx]
        set { Logger = value; }
    }

    public TTAManager(IReceiptHandler receiptHandler)
    {
        Logger = new NullLogger();
        MivolinTerminal = new TerminalAdapterSync();
        _receiptHandler = receiptHandler;
    }

    public bool Purchase(double amount, double cashoutAmount)
    {
        Logger.InfoFormat("RMS: Calling TTA Purchase, Amount: {0}, Cashout: {1}", amount, cashoutAmount);
        // Math.Round uses banker's rounding, so 12.5 becomes 12 and 13.5 becomes 14; amounts
        // outside int range throw OverflowException.
        var result = MivolinTerminal.Purchase(checked((int)Math.Round(amount)), checked((int)Math.Round(cashoutAmount)));
        _receiptHandler.PutReceiptsInSession((Transaction)result.GetTransaction());
        Logger.InfoFormat("RMS: TTA Purchase result was: {0}", WasTransactionSuccessful(result));
        return WasTransactionSuccessful(result);
    }

    public bool Refund(double amount)
    {
        Logger.InfoFormat("RMS: Calling TTA Refund, Amount: {0}", amount);
        var result = MivolinTerminal.Refund(checked((int)Math.Round(amount)));
        _receiptHandler.PutReceiptsInSession((Transaction)result.GetTransaction());
        Logger.InfoFormat("RMS: TTA Refund result was: {0}", WasTransactionSuccessful(result));
        return WasTransactionSuccessful(result);
    }

    private bool WasTransactionSuccessful(object transactionResult)
    {
        // Success needs ErrorOccurred false and a transaction Result equal to "APPROVED" under
        // binary, case-sensitive comparison; the late-bound members are resolved only at run time.
        if (Conversions.ToBoolean(NewLateBinding.LateGet(transactionResult, null, "ErrorOccurred", new object[0], null, null, null)))
            return false;

        var transaction = NewLateBinding.LateGet(transactionResult, null, "GetTransaction", new object[0], null, null, null);
        if (Operators.ConditionalCompareObjectNotEqual(NewLateBinding.LateGet(transaction, null, "Result", new object[0], null, null, null), "APPROVED", false))
            return false;

        return true;
    }
}
