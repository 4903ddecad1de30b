/*
 * Serializes the telemetry dictionary to JSON and PUTs it to the configured telemetry URL with the
 * configured auth headers. Before sending, it widens the process-wide TLS setting to TLS 1.0 to
 * 1.2. If that combination is refused, it uses whichever of the three can be set one at a time.
 * The finally block puts the original setting back. Errors during the request are logged rather
 * than thrown, so a failed send returns normally. MidTidPairing values are written by a nested
 * converter as objects with a mid string and a tids array.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Mivolin.Common.Network;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Terminal.Adapter.Telemetry.Model;

namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public class TelemetryClientImpl : ITelemetryClient
    {
        private readonly IMivolinConfigurationProvider _configuration;
        private readonly IRequestFactory _requestFactory;
        /// <summary>
        /// Re-read from configuration at the start of each Send.
        /// </summary>
        private string _telemetryUrl;
        private NameValueCollection _telemetryData;
        private readonly ISecurityProtocol _securityProtocol;
        private log4net.ILog _logger;
        public  log4net.ILog Logger
        {
            get
            {
                if (_logger.GetType() == typeof(NullLogger))
                    _logger = new LogProvider().Logger;
                return _logger;
            }
        }

        public TelemetryClientImpl(IMivolinConfigurationProvider configuration, IRequestFactory requestFactory, ISecurityProtocol securityProtocol)
        {
            _configuration = configuration;
            _requestFactory = requestFactory;
            _securityProtocol = securityProtocol;
            _logger = NullLogger.Instance;
        }
        
        public void Send(Dictionary<string, object> telemetry)
        {
            Logger.Info("Telemetry: Send started now");

            System.Net.HttpWebResponse response = null;
            _telemetryUrl = _configuration.TtaUpdateManagementTelemetryTapUrl;
            // Saved before any change so the finally block can restore the process setting
            // whatever happens.
            SecurityProtocolType originalProtocolTypes = _securityProtocol.Types;
            
            try
            {
                _securityProtocol.Types = SecurityProtocol.AllTlsVersions;
            }
            catch (NotSupportedException)
            {
                // Probes each version on its own when the combined value is refused.
                var version = supportedTLSVersions(_securityProtocol, SecurityProtocol.AllTlsVersionsAsList);
                
                // SystemDefault is zero, so this result means no single version was accepted, and
                // the setting is left as it was.
                if(version != SecurityProtocolType.SystemDefault) _securityProtocol.Types = version;
                else Logger.Info("No tls version was found for sending telemetry");
            }

            try
            {
                //send the put request
                Logger.Info(ConvertToJson(telemetry));

                // The body is this UTF-8 byte array; its length is declared as ContentLength
                // below.
                byte[] data = Encoding.UTF8.GetBytes(ConvertToJson(telemetry));

                var authHeaders = _configuration.TtaUpdateManagementAuthHeaders;

                Logger.InfoFormat("Sending telemetry to: '{0}'", _telemetryUrl);
                Logger.InfoFormat("Telemetry - auth headers - mids: " + authHeaders["X-Mivolin-Mids"] + ", tids: " + authHeaders["X-Mivolin-Tids"]);

                var request = (System.Net.HttpWebRequest)_requestFactory.BasicRequest(_telemetryUrl, true, authHeaders);
                
                // HttpWebRequest needs ContentLength set before GetRequestStream, and the bytes
                // written must match it.
                request.ContentLength = data.Length;
                request.ContentType = "application/json";
                request.Method = "PUT";
                
                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(data, 0, data.Length);
                }

                // GetResponse throws WebException for 4xx and 5xx statuses, so those reach the
                // catch. The check below only sees other non-200 codes, such as 204.
                response = (System.Net.HttpWebResponse)request.GetResponse();

                if (!response.StatusCode.Equals(System.Net.HttpStatusCode.OK))
                {
                    Logger.InfoFormat("Telemetry: Failed to send telemetry. StatusCode: " + response.StatusCode);
                }

                Logger.Info("Telemetry: Send completed");
            }
            catch (Exception e)
            {
                Logger.InfoFormat("Telemetry: Failed to send telemetry. " + e.Message + " -- StackTrace: " + e.StackTrace);
            } 
            finally
            {
                // Closing the response releases the connection. The protocol restore also runs
                // after a failed send.
                if(response != null) response.Close();
                // restore the value on the object to what it was before
                _securityProtocol.Types = originalProtocolTypes;
            }
        }

        /// <summary>
        /// Sets each listed version alone and ORs together the ones that do not throw, then
        /// restores the original. If Tls and Tls11 are accepted but Tls12 throws, the result is
        /// Tls|Tls11. It reads the original from the parameter but sets the field; Send passes the
        /// field, so they are the same object there.
        /// </summary>
        public SecurityProtocolType supportedTLSVersions(ISecurityProtocol securityProtocol, List<SecurityProtocolType> types)
        {
            var originalTlsTypes = securityProtocol.Types;
            SecurityProtocolType potentialType = SecurityProtocolType.SystemDefault;
            foreach (var version in types)
            {
                try
                {
                    _securityProtocol.Types = version;
                    // ORing onto SystemDefault (zero) leaves only the accepted flags.
                    potentialType |= version;
                }
                catch (Exception){}
            }
            
            _securityProtocol.Types = originalTlsTypes;
            return potentialType;
        }

        /// <summary>
        /// Write-only converter: CanRead is false, so Json.NET never calls ReadJson.
        /// </summary>
        class MidTidPairingConverter : JsonConverter
        {
            public override object ReadJson(JsonReader reader, Type type, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override void WriteJson(JsonWriter writer, object obj, JsonSerializer serializer)
            {
                if (obj is MidTidPairing m)
                {
                    var jsonSerialised = new JObject();
                    jsonSerialised.Add(new JProperty("mid", m.Mid));
                    // The cast selects the params object[] constructor, so each Tid becomes its
                    // own array element. A pairing M1 with T1 and T2 writes
                    // {"mid":"M1","tids":["T1","T2"]}.
                    jsonSerialised.Add(new JProperty("tids", new JArray((object[])m.GetTids())));

                    jsonSerialised.WriteTo(writer);
                }
            }

            public override bool CanRead => false;
            public override bool CanConvert(Type objectType) => (objectType == typeof(Model.MidTidPairing));
        }
        
        private string ConvertToJson(Dictionary<string, object> telemetryData)
        {
            // Dictionary keys become property names. The converter is applied wherever a
            // MidTidPairing value appears, including inside the pairings list.
            var output = JsonConvert.SerializeObject(telemetryData, new []{ new MidTidPairingConverter() });
            return output;
        }
    }
}
