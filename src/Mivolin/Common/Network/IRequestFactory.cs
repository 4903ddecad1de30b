using System.Collections.Specialized;
using System.Net;

namespace Mivolin.Common.Network
{
    /// <summary>
    /// Builds HttpWebRequest objects so request setup lives in one place.
    /// </summary>
    public interface IRequestFactory
    {
        HttpWebRequest BasicXMLRequest(string url);

        HttpWebRequest BasicRequest(string url);

        /// <summary>
        /// The flag asks the factory to check that the url belongs to the Mivolin domain.
        /// </summary>
        HttpWebRequest BasicRequest(string url, bool checkMivolinDomain);
        HttpWebRequest BasicRequest(string url, bool checkMivolinDomain, NameValueCollection extraHeaders);
    }
}
