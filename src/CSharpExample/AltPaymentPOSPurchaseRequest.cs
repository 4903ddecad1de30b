/*
 * Request body for an alternative-payment purchase. When serialized to JSON, its property names
 * become the keys and the amount stays a string.
 */
namespace CSharpExample
{
    public class AltPaymentPOSPurchaseRequest
    {
        public string amountInCents { get; set; }
        public string buyerRequestCode { get; set; }

        public AltPaymentPOSPurchaseRequest(string amountInCents, string buyerRequestCode)
        {
            this.amountInCents = amountInCents;
            this.buyerRequestCode = buyerRequestCode;
        }
    }
}
