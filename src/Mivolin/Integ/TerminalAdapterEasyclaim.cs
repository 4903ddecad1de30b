/*
 * Builds a Medicare Easyclaim request for each of three claim types (bulk bill, part paid and
 * fully paid) and hands it to the inherited Send with a mid and tid. Each plain method only
 * forwards to its MidTid form with null for both. That way each request type is built in one
 * place, and the two forms of a claim cannot differ in their fields.
 */
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.RequestManagers.Requests;

namespace Mivolin.Integ
{
    /// <summary>
    /// Medicare Easyclaim claims; the payload is the claim's XML. The outcome carries Medicare's
    /// status code. The MidTid forms send to that terminal instead of the paired one.
    /// </summary>
    public class TerminalAdapterEasyclaim : TerminalAdapter
    {
        /// <summary>
        /// The POS information goes to the base adapter unchanged.
        /// </summary>
        public TerminalAdapterEasyclaim(POSInformation posInformation) : base(posInformation)
        {
        }

        public ITransactionResult BulkBillClaim(string payload, bool rightsAssigned)
        {
            return BulkBillClaimMidTid(null, null, payload, rightsAssigned);
        }

        public ITransactionResult BulkBillClaimMidTid(string mid, string tid, string payload, bool rightsAssigned)
        {
            // Only bulk bill carries rightsAssigned; the part-paid and fully-paid requests hold
            // the payload alone.
            return Send(new TransactionRequest(TransactionRequest.EASYCLAIM_BULK_BILL).Add("rightsAssigned", rightsAssigned).Add("payload", payload), mid, tid);
        }

        public ITransactionResult PartPaidClaim(string payload)
        {
            return PartPaidClaimMidTid(null, null, payload);
        }

        public ITransactionResult PartPaidClaimMidTid(string mid, string tid, string payload)
        {
            return Send(new TransactionRequest(TransactionRequest.EASYCLAIM_PART_PAID).Add("payload", payload), mid, tid);
        }

        public ITransactionResult FullyPaidClaim(string payload)
        {
            return FullyPaidClaimMidTid(null, null, payload);
        }

        public ITransactionResult FullyPaidClaimMidTid(string mid, string tid, string payload)
        {
            return Send(new TransactionRequest(TransactionRequest.EASYCLAIM_FULLY_PAID).Add("payload", payload), mid, tid);
        }
    }
}
