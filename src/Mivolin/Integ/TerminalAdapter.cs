using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using log4net;
using Mivolin.Common.Network;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.RequestManagers.Requests;
using Mivolin.Integ.Domain.Utilities;
using Newtonsoft.Json;

namespace Mivolin.Integ
{
    /// <summary>
    /// Sends transactions to the integration server, which drives the terminal paired with this
    /// machine, at FullMivolinIntegrationServerUrl: POST transactions with the request's
    /// parameters, then transactions/ID/answer and transactions/ID/cancel. Each request carries the
    /// configured terminal key in a Terminal-Key header and is answered with the transaction as
    /// XML. Alternative payments go as JSON to the same terminal path under
    /// AltPaymentServiceBaseURL and are answered in JSON.
    /// </summary>
    public abstract class TerminalAdapter
    {
        private static readonly XmlSerializer TransactionXml = new XmlSerializer(typeof(Transaction));

        private readonly POSInformation _posInformation;
        private readonly IRequestFactory _requestFactory = new RequestFactory();
        private readonly ILog Logger;

        /// <summary>
        /// The POS information is written to the adapter's log, where telemetry reads it back.
        /// Without it (null) nothing is logged or checked.
        /// </summary>
        protected TerminalAdapter(POSInformation posInformation)
        {
            _posInformation = posInformation;
            Logger = new LogProvider().Logger;
            if (posInformation != null)
                Logger.InfoFormat("POSInformation - Vendor: '{0}', Name: '{1}', Version: '{2}', Site Ref: '{3}'",
                    posInformation.ProductVendor, posInformation.ProductName, posInformation.ProductVersion, posInformation.SiteReference);
        }

        /// <summary>
        /// Starts a transaction on the paired terminal, or on the given MID and TID. Empty or null
        /// MID and TID fall back to the pairing.
        /// </summary>
        protected TransactionResult Send(TransactionRequest request, string mid = null, string tid = null)
        {
            return Post("transactions", request.RequestParameters, mid, tid, false);
        }

        protected TransactionResult SendAlternativePayment(string paymentType, string action, string request)
        {
            return Post(paymentType + "/" + action, request, null, null, true);
        }

        protected TransactionResult Post(string path, string body, string mid, string tid, bool alternativePayment)
        {
            if (_posInformation != null && !_posInformation.Valid())
                return new TransactionResult(new Transaction(), new Error("The POS information is not valid: " + _posInformation, false));

            var config = new ConfigProviderImpl { MerchantID = mid, TerminalID = tid };
            string url;
            try
            {
                url = config.FullMivolinIntegrationServerUrl + path;
            }
            catch (MivolinConfigurationNotSetException e)
            {
                Logger.Info(e.Error.ErrorMessage);
                return new TransactionResult(new Transaction(), e.Error);
            }
            if (alternativePayment)
                url = config.AltPaymentServiceBaseURL + url.Substring(config.IntegrationServerBaseURL.Length);

            Logger.InfoFormat("Sending to {0}: {1}", url, body);
            try
            {
                var request = alternativePayment ? _requestFactory.BasicRequest(url, false) : _requestFactory.BasicXMLRequest(url);
                request.Method = "POST";
                request.ContentType = alternativePayment ? "application/json" : "application/x-www-form-urlencoded";
                request.Headers.Add("Terminal-Key", config.TerminalKey);
                var content = Encoding.UTF8.GetBytes(body);
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(content, 0, content.Length);
                }
                using (var response = request.GetResponse())
                {
                    return new TransactionResult(ReadTransaction(response, alternativePayment), null);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse)
            {
                using (var response = (HttpWebResponse)e.Response)
                {
                    Logger.InfoFormat("The server answered {0} to {1}", (int)response.StatusCode, url);
                    return new TransactionResult(ReadTransaction(response, alternativePayment),
                        new Error("The transaction was not processed", response.StatusCode));
                }
            }
            catch (WebException e)
            {
                // The request never reached the server.
                Logger.InfoFormat("The request to {0} failed: {1}", url, e.Message);
                return new TransactionResult(new Transaction(), new Error(e.Message, e.Status) { TransactionStarted = false });
            }
        }

        /// <summary>
        /// A body that holds no transaction, such as an error page, gives an empty one.
        /// </summary>
        private static Transaction ReadTransaction(WebResponse response, bool json)
        {
            string body;
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                body = reader.ReadToEnd();
            }
            try
            {
                var transaction = json ? JsonConvert.DeserializeObject<Transaction>(body) : (Transaction)TransactionXml.Deserialize(new StringReader(body));
                return transaction ?? new Transaction();
            }
            catch (Exception e) when (e is InvalidOperationException || e is JsonException)
            {
                return new Transaction();
            }
        }
    }
}
