using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivolin.Integ.Domain.RequestManagers.Requests
{
    /// <summary>
    /// One transaction for the integration server: its type and values, sent form-encoded as
    /// RequestParameters, in the order they were added.
    /// </summary>
    public class TransactionRequest
    {
        public const string PURCHASE = "PURCHASE";
        public const string REFUND = "REFUND";
        public const string HEALTHPOINT_CLAIM = "HEALTHPOINT_CLAIM";
        public const string HEALTHPOINT_REBATE_ESTIMATE = "HEALTHPOINT_REBATE_ESTIMATE";
        public const string HEALTHPOINT_CANCEL = "HEALTHPOINT_CANCEL";
        public const string EASYCLAIM_BULK_BILL = "EASYCLAIM_BULK_BILL";
        public const string EASYCLAIM_PART_PAID = "EASYCLAIM_PART_PAID";
        public const string EASYCLAIM_FULLY_PAID = "EASYCLAIM_FULLY_PAID";

        private readonly List<KeyValuePair<string, string>> _parameters = new List<KeyValuePair<string, string>>();

        public TransactionRequest(string transactionType)
        {
            Add("transactionType", transactionType);
        }

        /// <summary>
        /// A null value is left out.
        /// </summary>
        public TransactionRequest Add(string name, object value)
        {
            if (value != null)
                _parameters.Add(new KeyValuePair<string, string>(name, value.ToString()));
            return this;
        }

        public string RequestParameters
        {
            get { return string.Join("&", _parameters.Select(p => p.Key + "=" + Uri.EscapeDataString(p.Value))); }
        }
    }
}
