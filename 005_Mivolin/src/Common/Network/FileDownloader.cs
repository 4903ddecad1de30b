using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace Mivolin.Common.Network
{
    public class FileDownloader : IFileDownloader
    {
        private readonly RequestFactory _requestFactory = new RequestFactory();

        public void DownloadFileToDirectory(string remoteFileName, DirectoryInfo destinationDirectory, bool checkMivolinDomain, string localFileName, NameValueCollection extraHeaders)
        {
            var filename = string.Format("{0}{1}{2}", destinationDirectory.FullName, Path.DirectorySeparatorChar,
                                         localFileName);
            DownloadFile(remoteFileName, filename, checkMivolinDomain, extraHeaders);
        }

        public System.Xml.XmlDocument DownloadXMLDocument(string xmlLocation,
            NameValueCollection extraHeaders)
        {
            HttpWebRequest webRequest = _requestFactory.BasicXMLRequest(xmlLocation);
            if (extraHeaders != null)
            {
                webRequest.Headers.Add(extraHeaders);
            }
            System.Net.WebResponse webResponse = webRequest.GetResponse();
            var xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.LoadXml(new System.IO.StreamReader(webResponse.GetResponseStream()).ReadToEnd());
            return xmlDoc;
        }

        private void DownloadFile(string remoteFileName, string localFileName, bool checkMivolinDomain, NameValueCollection extraHeaders)
        {
            Stream objStream = null;
            Stream objFileStream = null;
            System.Net.WebResponse objResponse = null;
            try
            {
                HttpWebRequest webRequest = _requestFactory.BasicRequest(remoteFileName, checkMivolinDomain, extraHeaders);

                if (webRequest != null)
                {
                    objResponse = webRequest.GetResponse();
                    if (objResponse != null)
                    {
                        objStream = objResponse.GetResponseStream();

                        objFileStream = File.Create(localFileName);
                        var read = new byte[1024];
                        int count;
                        do
                        {
                            count = objStream.Read(read, 0, read.Length);
                            objFileStream.Write(read, 0, count);
                        } while (count > 0);
                    }
                }
            }
            finally
            {
                if (objResponse != null) objResponse.Close();
                if (objStream != null) objStream.Close();
                if (objFileStream != null) objFileStream.Close();
            }
        }
    }
}
