using System.IO;
using System.Net;
using Mivolin.Common.Network;
using Mivolin.Integ.Domain.Utilities.LogUpload;

namespace Mivolin.Integ.Domain.Utilities
{
    public class WebRequestHelper : IWebRequestHelper
    {
        private readonly IMivolinConfigurationProvider _config;
        private readonly IRequestFactory _requestFactory;
        private readonly ILogUploadRequestFactory _logUploadRequestFactory = new LogUploadRequestFactory();

        public WebRequestHelper(IMivolinConfigurationProvider config, IRequestFactory requestFactory)
        {
            _config = config;
            _requestFactory = requestFactory;
        }

        public void PostFileWebRequest(string url, FileInfo file)
        {
            try
            {
                var request = _logUploadRequestFactory.CreateRequest(url, file);
                request.GetResponse().Close();
            }
            catch (WebException e)
            {
                throw new WebRequestException(e);
            }
        }
    }
}
