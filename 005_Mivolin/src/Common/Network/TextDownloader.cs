using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace Mivolin.Common.Network
{
    public class TextDownloader: ITextDownloader
    {
        public string DownloadText(string url, NameValueCollection extraHeaders) 
        {
            WebRequest webRequest = new RequestFactory().BasicRequest(url);
			
            if (extraHeaders != null) 
            {
                webRequest.Headers.Add(extraHeaders);
            }
            webRequest.Method = "GET";
            return new StreamReader(webRequest.GetResponse().GetResponseStream()).ReadToEnd().TrimEnd('\r', '\n');
        }
    }
}
