/*
 * Builds configured HttpWebRequests for the network classes. Each public method funnels into
 * CreateRequest, which parses the URL, optionally requires HTTPS and an allowed host, installs a
 * certificate callback and sets the user agent. The public methods then set Accept, timeouts and
 * extra headers. A failed check throws WebException before any request object exists.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Security;
using Mivolin.Common.Utility;

namespace Mivolin.Common.Network
{
    public class RequestFactory : IRequestFactory
    {
        public HttpWebRequest BasicXMLRequest(string url)
        {
            // Always applies the HTTPS and domain checks. Unlike BasicRequest, it sets no
            // timeouts, so the defaults stay.
            HttpWebRequest httpWebRequest = CreateRequest(url, true);
            httpWebRequest.Accept = "text/xml";
            return httpWebRequest;
        }

        public HttpWebRequest BasicRequest(string url)
        {
            return BasicRequest(url, true);
        }

        public HttpWebRequest BasicRequest(string url, bool checkMivolinDomain)
        {
            // An empty header collection is passed, so no extra headers are added.
            return BasicRequest(url, checkMivolinDomain, new WebHeaderCollection());
        }

        public HttpWebRequest BasicRequest(string url, bool checkMivolinDomain, NameValueCollection extraHeaders)
        {
            HttpWebRequest httpWebRequest = CreateRequest(url, checkMivolinDomain);
            httpWebRequest.Accept = "*/*";
            httpWebRequest.ReadWriteTimeout = 30000;   // 30 seconds
            // Timeout bounds the wait for the response, while ReadWriteTimeout above bounds reads
            // and writes on the stream.
            httpWebRequest.Timeout = 30000;
            if (extraHeaders != null)
            {
                httpWebRequest.Headers.Add(extraHeaders);
            }

            return httpWebRequest;
        }

        private HttpWebRequest CreateRequest(string url, bool checkMivolinDomain)
        {
            // A relative or malformed URL throws UriFormatException here.
            var uri = new Uri(url);

            if (checkMivolinDomain)
            {
                // HTTPS is checked before the domain, so an http URL on any host fails with the
                // HTTPS message.
                CheckForHTTPS(uri);
                CheckForMivolinDomain(uri);
            }

            // This static setting is process-wide. It replaces any callback set elsewhere and
            // applies to every later request, including those created with the checks turned off.
            ServicePointManager.ServerCertificateValidationCallback = RemoteServerCertificateValidate;

            var webRequest = (HttpWebRequest)WebRequest.Create(uri);
            webRequest.UserAgent = "MivolinTerminalAdapter/" + MivolinVersion.VersionNumber();
            webRequest.KeepAlive = true;
            return webRequest;
        }

        private void CheckForMivolinDomain(Uri uri)
        {
            // Passes when either of the two domain checks passes.
            if (!(isMivolinDotComDomain(uri) || isMivolinDotCloudDomain(uri)))
            {
                throw new WebException("Request must use paygate.example or paygate-cloud.example domain", WebExceptionStatus.SecureChannelFailure);
            }
        }

        private bool isMivolinDotCloudDomain(Uri uri)
        {
            // The leading dot limits matches to the domain itself and its subdomains. A host that
            // merely ends in the same letters without the dot does not match, and the same holds
            // in the check below.
            return uri.Host.EndsWith(".paygate-cloud.example") || uri.Host == "paygate-cloud.example";
        }

        private bool isMivolinDotComDomain(Uri uri)
        {
            return uri.Host.EndsWith(".paygate.example") || uri.Host == "paygate.example";
        }

        private void CheckForHTTPS(Uri uri)
        {
            if (uri.Scheme != "https")
                throw new WebException("Request must use HTTPS", WebExceptionStatus.SecureChannelFailure);
        }

        private bool RemoteServerCertificateValidate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors error)
        {
            // Accepts the server certificate only when the platform found no SSL policy errors.
            return error == SslPolicyErrors.None;
        }
    }
}
