using System.Collections.Generic;

namespace Mivolin.Integ.Domain
{
    /// <summary>
    /// A transaction as the integration server reports it. The property names are the element
    /// names of its XML (and the field names of the alternative payment service's JSON).
    /// </summary>
    public class Transaction
    {
        public string ID { get; set; }

        /// <summary>
        /// IN_PROGRESS while the terminal waits for an answer, then COMPLETE.
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// APPROVED, DECLINED or CANCELLED once complete.
        /// </summary>
        public string Result { get; set; }

        public List<Message> Messages { get; set; } = new List<Message>();

        /// <summary>
        /// Set while the terminal waits for the POS to answer it.
        /// </summary>
        public Question Question { get; set; }

        public List<Receipt> Receipts { get; set; } = new List<Receipt>();

        /// <summary>
        /// An XML fragment of extra values, such as the surcharge.
        /// </summary>
        public string ExtraData { get; set; }

        public string EasyclaimStatusCode { get; set; }

        public string HealthpointTransactionID { get; set; }
        public string HealthpointErrorCode { get; set; }
        public string HealthpointErrorDescription { get; set; }
        public string HealthpointTotalAmount { get; set; }
        public string HealthpointSettlementDateTime { get; set; }
        public string HealthpointTransactionDateTime { get; set; }
        public string HealthpointTerminalDateTime { get; set; }
        public string HealthpointMemberNumber { get; set; }
        public string HealthpointProviderId { get; set; }
        public string HealthpointServiceType { get; set; }
        public string HealthpointClaimItems { get; set; }
        public string HealthpointFreeText { get; set; }
        public string HealthpointVoidResponseCode { get; set; }
        public string HealthpointGapAmount { get; set; }
        public string HealthpointPhfResponseCode { get; set; }
        public string HealthpointPhfResponseCodeDescription { get; set; }
        public string HealthpointHealthFundName { get; set; }
        public string HealthpointHealthFundIdentifyingDigits { get; set; }
        public List<string> HealthpointMessages { get; set; } = new List<string>();

        // Helper methods for COM clients, as with Error.
        public string GetStatus()
        {
            return Status;
        }

        public string GetExtraData()
        {
            return ExtraData;
        }

        public string GetEasyclaimStatusCode()
        {
            return EasyclaimStatusCode;
        }
    }

    /// <summary>
    /// A status message from the terminal, such as PRESENT CARD.
    /// </summary>
    public class Message
    {
        public string Text { get; set; }
    }

    /// <summary>
    /// A question the terminal asks the POS; the answer must be one of Answers.
    /// </summary>
    public class Question
    {
        public string Text { get; set; }

        public List<string> Answers { get; set; } = new List<string>();
    }

    public class Receipt
    {
        public string Text { get; set; }
    }
}
