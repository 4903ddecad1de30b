/*
 * Fetches a URL with GET and returns the body as a string with trailing line breaks removed. It
 * uses the one-argument BasicRequest, so the HTTPS and domain checks and the 30-second timeouts
 * always apply.
 */
using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace Mivolin.Common.Network
{
    public class TextDownloader : ITextDownloader
    {
        public string DownloadText(string url, NameValueCollection extraHeaders)
        {
            var requestFactory = new RequestFactory();
            WebRequest request = requestFactory.BasicRequest(url);
            if (extraHeaders != null)
            {
                request.Headers.Add(extraHeaders);
            }
            request.Method = "GET";

            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                // Any run of trailing CR and LF characters is cut, so abc\r\n becomes abc.
                return reader.ReadToEnd().TrimEnd(new[] { '\r', '\n' });
            }
        }
    }
}
