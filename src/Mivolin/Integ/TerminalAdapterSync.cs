/*
 * Sends purchases and refunds and returns each result straight to the caller, giving the base
 * adapter no POS information.
 */
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.RequestManagers.Requests;

namespace Mivolin.Integ
{
    public class TerminalAdapterSync : TerminalAdapter, ITerminalAdapterSync
    {
        public TerminalAdapterSync() : base(null)
        {
        }

        public ITransactionResult Purchase(int amount, int cashout)
        {
            // Unlike the headless purchase, this adds no askQuestions or additionalData field.
            return Send(new TransactionRequest(TransactionRequest.PURCHASE).Add("amount", amount).Add("cashout", cashout));
        }

        public ITransactionResult Refund(int amount)
        {
            return Send(new TransactionRequest(TransactionRequest.REFUND).Add("amount", amount));
        }
    }
}
