/*
 * Declares a delegate for file-downloaded notifications and a downloader contract. One method
 * stores a remote file in a given directory under a local name, and the other returns remote XML
 * as an XmlDocument; both take extra request headers.
 */
using System.Collections.Specialized;
using System.IO;
using System.Xml;

namespace Mivolin.Common.Network
{
    public delegate void FileDownloadedEventHandler(string fileName);

    public interface IFileDownloader
    {
        void DownloadFileToDirectory(
            string remoteFileName,
            DirectoryInfo destinationDirectory,
            bool checkMivolinDomain,
            string localFileName,
            NameValueCollection extraHeaders
            );

        XmlDocument DownloadXMLDocument(string xmlLocation, NameValueCollection extraHeaders);
    }
}
