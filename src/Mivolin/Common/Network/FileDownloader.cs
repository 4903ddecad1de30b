/*
 * Downloads remote resources through RequestFactory: files are streamed to disk, and XML is read
 * whole into an XmlDocument. DownloadFileToDirectory only builds the local path and hands off to
 * the private DownloadFile, which lets the caller decide whether the HTTPS and host checks apply.
 * DownloadXMLDocument always gets those checks through BasicXMLRequest. Any extra headers are
 * added to the request before it is sent.
 */
using System.Collections.Specialized;
using System.IO;
using System.Xml;

namespace Mivolin.Common.Network
{
    public class FileDownloader : IFileDownloader
    {
        /// <summary>
        /// Shared by both download paths; each call gets a fresh request from it.
        /// </summary>
        private readonly RequestFactory _requestFactory = new RequestFactory();

        public void DownloadFileToDirectory(string remoteFileName, DirectoryInfo destinationDirectory, bool checkMivolinDomain, string localFileName, NameValueCollection extraHeaders)
        {
            // For example, a directory whose FullName is C:\tmp and a local name a.bin give
            // C:\tmp\a.bin.
            var localFileLocationAndName = string.Format("{0}{1}{2}", destinationDirectory.FullName,
                                                         Path.DirectorySeparatorChar, localFileName);

            DownloadFile(remoteFileName, localFileLocationAndName, checkMivolinDomain, extraHeaders);
        }

        public XmlDocument DownloadXMLDocument(string xmlLocation, NameValueCollection extraHeaders)
        {
            var request = _requestFactory.BasicXMLRequest(xmlLocation);

            if (extraHeaders != null)
            {
                request.Headers.Add(extraHeaders);
            }

            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(reader.ReadToEnd());
                return xmlDocument;
            }
        }

        private void DownloadFile(string remoteFileName, string localFileName, bool checkMivolinDomain, NameValueCollection extraHeaders)
        {
            Stream stream = null;
            Stream file = null;
            System.Net.WebResponse response = null;
            try
            {
                var request = _requestFactory.BasicRequest(remoteFileName, checkMivolinDomain, extraHeaders);
                if (request != null)
                {
                    response = request.GetResponse();
                    if (response != null)
                    {
                        stream = response.GetResponseStream();
                        // File.Create overwrites any existing file at this path.
                        file = File.Create(localFileName);

                        var b = new byte[BUFFER_SIZE];
                        int length;

                        do
                        {
                            // Each read returns up to 1024 bytes and may return fewer. A return of
                            // 0 marks the end, and the final zero-length write adds nothing.
                            length = stream.Read(b, 0, b.Length);
                            file.Write(b, 0, length);
                        } while (length > 0);
                    }
                }
            }
            finally
            {
                // This runs even when the request or the copy throws, so the response, network
                // stream and file are closed on every path. The exception still propagates.
                if (response != null) response.Close();
                if (stream != null) stream.Close();
                if (file != null) file.Close();
            }
        }

        private const int BUFFER_SIZE = 1024;
    }
}
