/*
 * Stores a transaction's receipts into a session object that callers assign.
 */
using Mivolin.Integ.Domain;

public interface IReceiptHandler
{
    void PutReceiptsInSession(Transaction transaction);
    object Session { set; }
}
