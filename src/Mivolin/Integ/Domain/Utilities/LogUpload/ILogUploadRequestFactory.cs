using System.IO;
using System.Net;

namespace Mivolin.Integ.Domain.Utilities.LogUpload
{
    public interface ILogUploadRequestFactory
    {
        /// <summary>
        /// Builds a multipart POST to url carrying the file, its body already written.
        /// </summary>
        HttpWebRequest CreateRequest(string url, FileInfo file);
    }
}
