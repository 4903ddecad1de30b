/*
 * Builds Healthpoint requests through fluent builders. Each builder creates its request with a
 * fixed transaction type at construction, and every setter appends named parameters to that one
 * request. Build hands back the same instance. Builder<T> takes the concrete builder as T, so
 * shared setters return it and SetRefTag can chain after them.
 */
namespace Mivolin.Integ.Domain.RequestManagers.Requests
{
    /// <summary>
    /// A Healthpoint claim, rebate estimate or cancel, made with its builder.
    /// </summary>
    public class HealthpointTransactionRequest : TransactionRequest
    {
        /// <summary>
        /// Being private, only the nested builders can create a request.
        /// </summary>
        private HealthpointTransactionRequest(string transactionType) : base(transactionType)
        {
        }

        public abstract class Builder<T> where T : Builder<T>
        {
            /// <summary>
            /// One request per builder: Build returns the same instance each time, so later setters
            /// still change it, and a setter called twice adds its parameters twice.
            /// </summary>
            private readonly HealthpointTransactionRequest _request;

            protected Builder(string transactionType)
            {
                _request = new HealthpointTransactionRequest(transactionType);
            }

            public T SetServiceProviderInformation(ServiceProviderInformation serviceProviderInformation)
            {
                // Adds serviceType, then providerId; a null value is left out by Add.
                return Set("serviceType", serviceProviderInformation.ServiceType)
                    .Set("providerId", serviceProviderInformation.ProviderId);
            }

            /// <summary>
            /// The total is in cents.
            /// </summary>
            public T SetClaimDetails(ClaimDetails claimDetails)
            {
                // A count of 3 with a total of 12550 adds claimItemCount=3 and then
                // claimTotal=12550.
                return Set("claimItemCount", claimDetails.Count).Set("claimTotal", claimDetails.Total);
            }

            /// <summary>
            /// The claim items as healthpoint-claim-items XML.
            /// </summary>
            public T SetPayload(string payload)
            {
                return Set("payload", payload);
            }

            protected T Set(string name, object value)
            {
                _request.Add(name, value);
                // The cast holds because each subclass names itself as T, as ClaimBuilder :
                // Builder<ClaimBuilder> does.
                return (T)this;
            }

            public HealthpointTransactionRequest Build()
            {
                return _request;
            }
        }

        public class ClaimBuilder : Builder<ClaimBuilder>
        {
            /// <summary>
            /// Chains to the internal constructor with the claim type.
            /// </summary>
            public ClaimBuilder() : this(HEALTHPOINT_CLAIM)
            {
            }

            /// <summary>
            /// A rebate estimate carries what a claim does.
            /// </summary>
            internal ClaimBuilder(string transactionType) : base(transactionType)
            {
            }
        }

        public class CancelBuilder : Builder<CancelBuilder>
        {
            public CancelBuilder() : base(HEALTHPOINT_CANCEL)
            {
            }

            /// <summary>
            /// The Healthpoint transaction ID of the claim to cancel.
            /// </summary>
            public CancelBuilder SetRefTag(string refTag)
            {
                return Set("refTag", refTag);
            }
        }
    }

    public class ServiceProviderInformation
    {
        public ServiceProviderInformation(string serviceType, string providerId)
        {
            ServiceType = serviceType;
            ProviderId = providerId;
        }

        public string ServiceType { get; }
        public string ProviderId { get; }
    }

    public class ClaimDetails
    {
        public ClaimDetails(int count, long total)
        {
            Count = count;
            Total = total;
        }

        public int Count { get; }
        public long Total { get; }
    }
}
