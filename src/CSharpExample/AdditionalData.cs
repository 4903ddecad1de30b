/*
 * Holds the additional-data options for a purchase. It is serialized to JSON by property name, so
 * the lowercase property names become the JSON keys.
 */
namespace CSharpExample
{
    public class AdditionalData
    {
        private bool _enableSurcharge;
        private bool _requestCardToken;
        private string _cardToken;

        public bool enableSurcharge
        {
            get { return _enableSurcharge; }
            set
            {
                _enableSurcharge = value;
            }
        }

        public bool requestCardToken
        {
            get { return _requestCardToken; }
            set
            {
                _requestCardToken = value;
            }
        }

        /// <summary>
        /// Stays null unless set, and the purchase code drops null values, so this key is then left
        /// out.
        /// </summary>
        public string cardToken
        {
            get { return _cardToken; }
            set
            {
                _cardToken = value;
            }
        }
    }
}
