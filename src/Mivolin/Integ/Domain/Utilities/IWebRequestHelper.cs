using System.IO;

namespace Mivolin.Integ.Domain.Utilities
{
    public interface IWebRequestHelper
    {
        /// <summary>
        /// Posts the file to url; any failure surfaces as WebRequestException.
        /// </summary>
        void PostFileWebRequest(string url, FileInfo file);
    }
}
