/*
 * Zips log files, posts the archive to the configured upload URL, then deletes the archive.
 * UploadLogs has the DoWorkEventHandler signature: it handles the adapter's own logs and puts a
 * user-facing message into e.Result. UploadUpdaterLogs does the same for updater logs in a given
 * folder and returns the message instead. Zip and upload failures are caught, logged and turned
 * into that message. Archive names come from the configured merchant and terminal IDs, with zeros
 * standing in when they are missing.
 */
using System;
using System.ComponentModel;
using System.IO;
using Mivolin.Common.IO;
using Mivolin.Common.Utility;

namespace Mivolin.Integ.Domain.Utilities
{

    public class LogUploader : ILogUploader
    {
        private readonly IWebRequestHelper _webRequestHelper;
        private readonly ILogProvider _logProvider;
        private readonly IMivolinConfigurationProvider _config;
        private readonly IFileZipper _fileZipper;

        public LogUploader(IWebRequestHelper webRequestHelper, ILogProvider logProvider, IMivolinConfigurationProvider config,
                           IFileZipper fileZipper)
        {
            _webRequestHelper = webRequestHelper;
            _logProvider = logProvider;
            _config = config;
            _fileZipper = fileZipper;
        }

        /// <summary>
        /// The outcome is reported only through e.Result. A failure is logged and becomes a message
        /// rather than an exception.
        /// </summary>
        public void UploadLogs(object sender, DoWorkEventArgs e)
        {
            FileInfo zipFile = null;
            string retval;
            try
            {
                zipFile = ZipLogs();

                _webRequestHelper.PostFileWebRequest(_config.LogFileUploadUrl, zipFile);

                retval = "Logs uploaded successfully";

                _logProvider.Logger.InfoFormat("Uploaded Logs To Mivolin Support ({0}).", _config.LogFileUploadUrl);
            }
            catch (WebRequestException ex) //should contain all http exception (dns failure, time out, etc)
            {
                // Web failures get a generic retry message. The HTTP status and the stack trace go
                // only to the log.
                _logProvider.Logger.InfoFormat("There was a problem uploading the logs to {0}.\r\nHTTP Status: {1}\r\nStacktrace: \r\n{2}",
                                               _config.LogFileUploadUrl, ex.GetHttpExceptionStatus(), ex.StackTrace);
                retval = String.Format("There was a problem uploading the logs. Please try again later.");
            }
            catch (Exception ex)
            {
                _logProvider.Logger.InfoFormat("There was a problem uploading the logs to {0}.\r\n{1}\r\n{2}", _config.LogFileUploadUrl,
                                               ex.Message,
                                               ex.StackTrace);
                // Any other failure puts the exception's message into the text shown to the user.
                retval = String.Format("There was a problem uploading the logs. ({0})", ex.Message);
            }

            // If zipping threw, zipFile is still null here. DeleteFile then catches the resulting
            // exception and only logs it.
            DeleteFile(zipFile);
            e.Result = retval;
        }


        /// <summary>
        /// Names the archive by pairing mode, zips TTAUpdateLog.txt from the given folder and
        /// uploads it. The result is returned as a message string.
        /// </summary>
        public string UploadUpdaterLogs(string logFileFolder)
        {
            var logDirInfo = new DirectoryInfo(logFileFolder);
            string paired_mid_tid = null;

            string zipFileName = null;

            FileInfo zipFile = null;

            // In MachineBased mode the name is 0-MID-TID-timestamp, with the timestamp in the form
            // dd-MM-yyyy_HH-mm-ss. For example, merchant 123 and terminal 45 give
            // 0-123-45-<timestamp>.zip. If either ID is empty, the name is 0-0-<timestamp>.zip.
            if (_config.PairingMode == "MachineBased")
            {
                if (!String.IsNullOrEmpty(_config.MerchantID) && !String.IsNullOrEmpty(_config.TerminalID))
                    zipFileName = String.Format("0-{0}-{1}-{2:dd-MM-yyyy_HH-mm-ss}.zip",
                                                _config.MerchantID,
                                                _config.TerminalID,
                                                DateTime.Now);
                else
                    zipFileName = String.Format("0-0-{0:dd-MM-yyyy_HH-mm-ss}.zip", DateTime.Now);
            }
            else
            {
                var merchantTerminalList = _config.GetMidTidAndTerminalKeyForAllUsers();
                foreach (var pair in merchantTerminalList)
                {
                    // Each pair is appended as MID-TID- with a trailing dash. For example, pairs
                    // (1,2) and (3,4) build 1-2-3-4-, and the last dash separates them from the
                    // timestamp.
                    paired_mid_tid += String.Format("{0}-{1}-", pair.First, pair.Second);
                }

                // The string stays null when the list is empty, because it is only assigned inside
                // the loop.
                if (String.IsNullOrEmpty(paired_mid_tid))
                {
                    _logProvider.Logger.InfoFormat(
                          "No paired mids tids found in registry.");

                    zipFileName = String.Format("0-0-{0:dd-MM-yyyy_HH-mm-ss}.zip", DateTime.Now);
                }
                else
                {
                    _logProvider.Logger.InfoFormat(
                         "Found paired mids tids " + paired_mid_tid + " in registry for multiple users");

                    // With the pairs above this gives 0-1-2-3-4-<timestamp>.zip. No dash is added
                    // here, because paired_mid_tid already ends in one.
                    zipFileName = String.Format("0-{0}{1:dd-MM-yyyy_HH-mm-ss}.zip", paired_mid_tid, DateTime.Now);
                }
            }

            string retval;
            try
            {
                // Zip the files and upload the file.
                zipFile = ZipUpdaterLogs(logDirInfo, zipFileName);

                _webRequestHelper.PostFileWebRequest(_config.LogFileUploadUrl, zipFile);

                retval = "Updater Logs uploaded successfully";

                _logProvider.Logger.InfoFormat("Uploaded Updater Logs To Mivolin Support ({0}).", _config.LogFileUploadUrl);
            }
            catch (WebRequestException ex) //should contain all http exception (dns failure, time out, etc)
            {
                _logProvider.Logger.InfoFormat("There was a problem uploading the logs to {0}.\r\nHTTP Status: {1}\r\nStacktrace: \r\n{2}",
                                               _config.LogFileUploadUrl, ex.GetHttpExceptionStatus(), ex.StackTrace);
                retval = String.Format("There was a problem uploading the Updater logs. Please try again later.");
            }
            catch (Exception ex)
            {
                _logProvider.Logger.InfoFormat("There was a problem uploading the Updater logs to {0}.\r\n{1}\r\n{2}", _config.LogFileUploadUrl,
                                               ex.Message,
                                               ex.StackTrace);
                retval = String.Format("There was a problem uploading the Updater logs. ({0})", ex.Message);
            }

            // As in UploadLogs, a null zipFile after a zip failure is handled inside DeleteFile.
            DeleteFile(zipFile);
            return retval;
        }

        /// <summary>
        /// Logs any deletion failure and swallows it, so cleanup cannot replace the upload message
        /// with an exception.
        /// </summary>
        private void DeleteFile(FileInfo fileName)
        {
            try
            {
                fileName.Delete(); //cleanup
            }
            catch (Exception ex)
            {
                _logProvider.Logger.InfoFormat("Failed to delete logs zip file ({0})", ex.Message);
            }
        }

        /// <summary>
        /// Zips the files that sit beside the current log file. The archive is named
        /// MID-TID-timestamp, with no leading 0 as updater archives have, and 0-timestamp when
        /// unpaired.
        /// </summary>
        private FileInfo ZipLogs()
        {
            var logDirInfo = new DirectoryInfo(Path.GetDirectoryName(_logProvider.LogFileLocation()));

            var zipFileName = String.Format("{0}-{1}-{2:dd-MM-yyyy_HH-mm-ss}.zip",
                                            _config.MerchantID,
                                            _config.TerminalID,
                                            DateTime.Now);

            //if we are unpaired, then there is no mid and tid
            if (String.IsNullOrEmpty(_config.MerchantID) || String.IsNullOrEmpty(_config.TerminalID))
                zipFileName = String.Format("0-{0:dd-MM-yyyy_HH-mm-ss}.zip", DateTime.Now);

            // The archive is placed in the same directory as the logs it contains.
            var zipTargetName = logDirInfo.FullName + Dir.Sep + zipFileName;
            _logProvider.Logger.InfoFormat("The target Zip file is -> {0}", zipTargetName);

            // The pattern ends in a wildcard, unlike the exact file name used for updater logs.
            return _fileZipper.ZipFiles(logDirInfo, "TTALog.txt*", zipTargetName);
        }

        private FileInfo ZipUpdaterLogs(DirectoryInfo logFileFolder, string zipFileName)
        {
            // Unlike ZipLogs, the archive name is passed as a bare name, not joined to the folder
            // path.
            return _fileZipper.ZipFiles(logFileFolder, "TTAUpdateLog.txt", zipFileName);
        }
    }
}
