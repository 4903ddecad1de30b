/*
 * Downloads one file, named by FileToDownload, into DestinationDirectory through an
 * IFileDownloader. The file is saved under LocalFileName, or under the last path segment of the
 * source when LocalFileName is null. Subclasses set these properties in their own Execute and then
 * call this one, and override ErrorMessage and LogSuccess to change the log text. Any exception
 * from the download becomes an Error result that carries the exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Mivolin.Common.IO;
using Mivolin.Common.Network;
using Mivolin.Common.Utility;

namespace Mivolin.Terminal.Adapter.Install.Framework.Tasks
{
    public class DownloadFileTask : Task
    {
        private DirectoryInfo _destinationDirectory;
        private string _fileToDownload;
        /// <summary>
        /// The initializer runs for both constructors. The public one then replaces it with the
        /// injected downloader, while the protected one used by subclasses keeps this default.
        /// </summary>
        private readonly IFileDownloader _fileDownloader = new FileDownloader();
        private IDictionary<string, string> _parameters;
        private string _localFileName;
        /// <summary>
        /// Starts as an empty header collection, so the downloader gets no extra headers unless a
        /// subclass assigns some.
        /// </summary>
        private System.Collections.Specialized.NameValueCollection _extraHeaders =
            new WebHeaderCollection();

        public DownloadFileTask(IFileDownloader fileDownloader)
        {
            _fileDownloader = fileDownloader;
        }

        /// <summary>
        /// Keeps the default FileDownloader; the subclass must set DestinationDirectory and
        /// FileToDownload itself before Execute.
        /// </summary>
        protected DownloadFileTask()
        {
            
        }

        public DirectoryInfo DestinationDirectory
        {
            get { return _destinationDirectory; }
            set { _destinationDirectory = value; }
        }

        public string FileToDownload
        {
            get { return _fileToDownload; }
            set { _fileToDownload = value; }
        }

        public string LocalFileName
        {
            get { return _localFileName; }
            set { _localFileName = value; }
        }

        public System.Collections.Specialized.NameValueCollection ExtraHeaders
        {
            get { return _extraHeaders; }
            set { _extraHeaders = value; }
        }
        
        public override TaskResult Execute()
        {
            // Success is prepared up front and returned only if both the download and LogSuccess
            // finish without throwing.
            TaskResult returnResult = Success();
            try
            {
                // For example, with no LocalFileName, a source of "files/setup.msi" is saved as
                // "setup.msi" in the destination directory.
                string localFilePath = _localFileName == null ?
                    Path.GetFileName(_fileToDownload) : _localFileName;
                _fileDownloader.DownloadFileToDirectory(_fileToDownload, _destinationDirectory, false, localFilePath, _extraHeaders);
                LogSuccess();
            }
            catch (Exception e)
            {
                // Returning here skips LogSuccess; the Error result carries the caught exception.
                return HandleTaskException(ErrorMessage(), e);
            }

            return returnResult;
        }
        
        protected virtual string ErrorMessage()
        {
            return string.Format("An error occurred downloading the file '{0}' to the directory '{1}'.", _fileToDownload, _destinationDirectory.FullName);
        }

        protected virtual void LogSuccess()
        {
            Logger.InfoFormat("The file '{0}' was successfully downloaded to the directory '{1}'", _fileToDownload, _destinationDirectory.FullName);
        }
    }
}
