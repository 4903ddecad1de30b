/*
 * Contract for fetching a URL's body as a string, with extra request headers.
 */
using System.Collections.Specialized;

namespace Mivolin.Common.Network
{
    public interface ITextDownloader
    {
        string DownloadText(string url, NameValueCollection extraHeaders);
    }
}
