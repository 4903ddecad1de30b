using System;
using System.Collections.Specialized;
using System.Net;
using System.Net.Security;

namespace Mivolin.Common.Network
{
    public class RequestFactory : IRequestFactory
	{
		public HttpWebRequest BasicXMLRequest(string url)
		{
			HttpWebRequest request = CreateRequest(url, true);
			request.Accept = "text/xml";
			return request;
		}

		public HttpWebRequest BasicRequest(string url)
		{
			return BasicRequest(url, true);
		}

		public HttpWebRequest BasicRequest(string url, bool checkMivolinDomain)
		{
			return BasicRequest(url, checkMivolinDomain, new WebHeaderCollection());
		}

		public HttpWebRequest BasicRequest(string url, bool checkMivolinDomain, NameValueCollection extraHeaders)
		{
			HttpWebRequest request = CreateRequest(url, checkMivolinDomain);

			request.Accept = "*/*";
			request.ReadWriteTimeout = 30000;
			request.Timeout = 30000;

			request.Headers.Add(extraHeaders);

			return request;
		}

		private HttpWebRequest CreateRequest(string url, bool checkMivolinDomain)
		{
			var uriobj = new Uri(url);

			if (checkMivolinDomain)
			{
				CheckForHTTPS(uriobj);
				CheckForMivolinDomain(uriobj);
			}

			ServicePointManager.ServerCertificateValidationCallback = RemoteServerCertificateValidate;
            
			var request = (HttpWebRequest) WebRequest.Create(uriobj);

			request.UserAgent = "MivolinTerminalAdapter/" + Mivolin.Common.Utility.MivolinVersion.VersionNumber();
			request.KeepAlive = true;

			return request;
		}

        private void CheckForMivolinDomain(Uri uri)
        {
            if (!(isMivolinDotComDomain(uri) || isMivolinDotCloudDomain(uri)))
            {
                throw new WebException("Request must use paygate.example or paygate-cloud.example domain", WebExceptionStatus.SecureChannelFailure);
            }
        }

        private bool isMivolinDotCloudDomain(Uri uri)
        {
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

        private bool RemoteServerCertificateValidate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors error) 
        {
            return error == SslPolicyErrors.None;
        }
	}
}
