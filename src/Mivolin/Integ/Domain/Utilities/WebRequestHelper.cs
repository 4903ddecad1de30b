/*
 * Posts a file to a URL by getting a ready multipart request from LogUploadRequestFactory, sending
 * it and closing the response. Any WebException is turned into WebRequestException.
 */
using System.IO;
using System.Net;
using Mivolin.Common.Network;
using Mivolin.Integ.Domain.Utilities.LogUpload;

namespace Mivolin.Integ.Domain.Utilities
{
    public class WebRequestHelper : IWebRequestHelper
    {
        /// <summary>
        /// The factory is created here rather than injected.
        /// </summary>
        private readonly ILogUploadRequestFactory _logUploadRequestFactory = new LogUploadRequestFactory();

        /// <summary>
        /// The upload builds its own multipart request, so neither argument is needed for it.
        /// </summary>
        public WebRequestHelper(IMivolinConfigurationProvider config, IRequestFactory requestFactory)
        {
        }

        public void PostFileWebRequest(string url, FileInfo file)
        {
            try
            {
                var request = _logUploadRequestFactory.CreateRequest(url, file);
                // GetResponse sends the request; the response body is not read, only closed to
                // free the connection.
                request.GetResponse().Close();
            }
            catch (WebException e)
            {
                // An error HTTP status also arrives as WebException from GetResponse, so it is
                // wrapped too.
                throw new WebRequestException(e);
            }
        }
    }
}
