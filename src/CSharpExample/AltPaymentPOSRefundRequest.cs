/*
 * Request body for an alternative-payment refund, holding the amount as text and the original
 * transaction id. When serialized, its property names become the JSON keys.
 */
namespace CSharpExample
{
    public class AltPaymentPOSRefundRequest
    {
        public string amountInCents { get; set; }
        public string originalTransactionId { get; set; }

        public AltPaymentPOSRefundRequest(string amountInCents, string originalTransactionId)
        {
            this.amountInCents = amountInCents;
            this.originalTransactionId = originalTransactionId;
        }
    }
}
