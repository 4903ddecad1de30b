/*
 * Builds Healthpoint claim, rebate-estimate and cancel requests through the
 * HealthpointTransactionRequest builders and hands each to the inherited Send with a mid and tid.
 * Every plain method forwards to its MidTid form with null for both. Claims and rebate estimates
 * share SendClaim and differ only in the builder they pass in: a ClaimBuilder made without an
 * argument for a claim, and one given the rebate-estimate type for an estimate. Cancel builds its
 * request itself, since it alone adds a ref tag.
 */
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.RequestManagers.Requests;

namespace Mivolin.Integ
{
    /// <summary>
    /// Healthpoint claims, rebate estimates and cancels. Amounts are in cents; the payload holds
    /// the claim items as XML. The MidTid forms send to that terminal instead of the paired one.
    /// </summary>
    public class TerminalAdapterHealthpoint : TerminalAdapter
    {
        public TerminalAdapterHealthpoint(POSInformation posInformation) : base(posInformation)
        {
        }

        public ITransactionResult Claim(string providerId, string serviceType, int claimItemCount, int totalAmount, string payload)
        {
            return ClaimMidTid(null, null, providerId, serviceType, claimItemCount, totalAmount, payload);
        }

        public ITransactionResult ClaimMidTid(string mid, string tid, string providerId, string serviceType, int claimItemCount, int totalAmount, string payload)
        {
            // The builder is made without an argument here, while the rebate estimate passes its
            // request type explicitly.
            return SendClaim(new HealthpointTransactionRequest.ClaimBuilder(), mid, tid, providerId, serviceType, claimItemCount, totalAmount, payload);
        }

        public ITransactionResult RebateEstimate(string providerId, string serviceType, int claimItemCount, int totalAmount, string payload)
        {
            return RebateEstimateMidTid(null, null, providerId, serviceType, claimItemCount, totalAmount, payload);
        }

        public ITransactionResult RebateEstimateMidTid(string mid, string tid, string providerId, string serviceType, int claimItemCount, int totalAmount, string payload)
        {
            return SendClaim(new HealthpointTransactionRequest.ClaimBuilder(TransactionRequest.HEALTHPOINT_REBATE_ESTIMATE), mid, tid, providerId, serviceType, claimItemCount, totalAmount, payload);
        }

        public ITransactionResult Cancel(string providerId, string serviceType, int claimItemCount, int totalAmount, string refTag, string payload)
        {
            return CancelMidTid(null, null, providerId, serviceType, claimItemCount, totalAmount, refTag, payload);
        }

        /// <summary>
        /// The ref tag is the Healthpoint transaction ID of the claim to cancel.
        /// </summary>
        public ITransactionResult CancelMidTid(string mid, string tid, string providerId, string serviceType, int claimItemCount, int totalAmount, string refTag, string payload)
        {
            // Sets the same fields as SendClaim, in the same order, plus the ref tag.
            // ServiceProviderInformation takes serviceType before providerId, the reverse of this
            // method's parameter order.
            return Send(new HealthpointTransactionRequest.CancelBuilder()
                .SetServiceProviderInformation(new ServiceProviderInformation(serviceType, providerId))
                .SetClaimDetails(new ClaimDetails(claimItemCount, totalAmount))
                .SetRefTag(refTag)
                .SetPayload(payload)
                .Build(), mid, tid);
        }

        /// <summary>
        /// Sets provider information, claim details and payload on the given builder, then builds
        /// the request and sends it. The caller picks the request type by the builder it passes.
        /// </summary>
        private ITransactionResult SendClaim(HealthpointTransactionRequest.ClaimBuilder builder, string mid, string tid, string providerId, string serviceType, int claimItemCount, int totalAmount, string payload)
        {
            return Send(builder
                .SetServiceProviderInformation(new ServiceProviderInformation(serviceType, providerId))
                .SetClaimDetails(new ClaimDetails(claimItemCount, totalAmount))
                .SetPayload(payload)
                .Build(), mid, tid);
        }
    }
}
