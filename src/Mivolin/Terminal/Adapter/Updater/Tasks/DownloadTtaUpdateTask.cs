/*
 * Fetches the next full installer from the update-management service into the configured download
 * folder, where CheckPendingUpdateTask later finds it. A first authenticated request to the
 * release URL, tagged with the instance id, returns a release name and a Location header. The
 * release name is saved to configuration, and the Location becomes the file that
 * DownloadFileTask's Execute then downloads. A 404 from that first request means there is no
 * release, and the step ends with Success. Other failures, at either stage, are reported to a
 * release-specific failure URL or else to an on-prem endpoint, and then an Error result is
 * returned.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using Mivolin.Common.Network;
using Mivolin.Common.Setup;
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Terminal.Adapter.Install.Framework;
using Mivolin.Terminal.Adapter.Install.Framework.Tasks;
using Mivolin.Terminal.Adapter.Updater.Utilities;

namespace Mivolin.Terminal.Adapter.Updater.Tasks
{
    public class DownloadTtaUpdateTask : DownloadFileTask
    {
        private readonly IMivolinConfigurationProvider _configurationProvider;
        private readonly IRequestFactory _requestFactory;
        private readonly IUpdaterTelemetry _updaterTelemetry;
        
        /// <summary>
        /// This constructor hands the injected downloader to the base, replacing the default
        /// FileDownloader.
        /// </summary>
        public DownloadTtaUpdateTask(IMivolinConfigurationProvider configurationProvider, IFileDownloader fileDownloader, IRequestFactory requestFactory, IUpdaterTelemetry updaterTelemetry)
            : base(fileDownloader)
        {
            _configurationProvider = configurationProvider;
            _requestFactory = requestFactory;
            _updaterTelemetry = updaterTelemetry;

            // Fixed at construction from configuration; it is the same folder that
            // CheckPendingUpdateTask searches.
            DestinationDirectory = new DirectoryInfo(_configurationProvider.TtaUpdateManagementDownloadLocation);
        }

        public override TaskResult Execute()
        {
            Logger.Info("DownloadTtaUpdateTask: started");
            Logger.InfoFormat("Trying to download an update, saving to [{0}] if found", DestinationDirectory);
            // Saves under the full-installer name whatever the remote file is called, so
            // CheckPendingUpdateTask can find it by that name.
            LocalFileName = SetupSettings.FULL_TTA_MSI_FILENAME;
            var fullDownloadPath = Path.Combine(DestinationDirectory.FullName, LocalFileName);
            // The deletion happens before the release request. An existing pending file is
            // therefore removed even when the service then reports no release or the download
            // fails.
            if(File.Exists(fullDownloadPath))
            {
                Logger.InfoFormat("Pending update found; removing installer at {0} before downloading", fullDownloadPath);
                File.Delete(fullDownloadPath);    
            }
            
            // Stays null until the release response is read, so failures before that point are
            // reported without a release name.
            string releaseName = null;
            
            try
            {
                HttpWebResponse msiDownloadLinkResponse = GetMsiFileLink();
                HttpStatusCode msiLinkResponseCode = msiDownloadLinkResponse.StatusCode;
                Logger.InfoFormat("HTTP status code from msiDownloadLink is {0}.", msiLinkResponseCode);
                // A 404 here is a normal "no release" answer and ends with Success without
                // downloading.
                if(msiLinkResponseCode == HttpStatusCode.NotFound) 
                {
                    Logger.Info("DownloadTtaUpdateTask: completed with status NotFound on msi link request"); 
                    return new TaskResult(TaskResultType.Success);
                } 
                
                // Any status other than 200 or 404 becomes an exception so the generic catch
                // reports it.
                if(msiLinkResponseCode != HttpStatusCode.OK) 
                {
                    throw new WebRequestException(msiDownloadLinkResponse, msiLinkResponseCode); 
                }

                // Persisted in configuration so ReportInstallerSuccessTask can send it after the
                // install.
                _configurationProvider.TtaUpdateManagementUpdateReleaseName = msiDownloadLinkResponse.Headers.Get("ReleaseName");
                releaseName = _configurationProvider.TtaUpdateManagementUpdateReleaseName;
                
                // The Location header carries the actual MSI address that the base Execute
                // downloads.
                FileToDownload = msiDownloadLinkResponse.Headers.Get("Location");
                msiDownloadLinkResponse.Close();
                Logger.InfoFormat("About to download release '{0}' - URL: {1}.", releaseName, FileToDownload);
            }
            catch (WebException e)
            {
                // HttpWebRequest.GetResponse throws a WebException with ProtocolError for error
                // statuses, so a 404 delivered that way is also treated as "no release".
                if(e.Status == WebExceptionStatus.ProtocolError)
                {
                    var webResponse = e.Response as HttpWebResponse;
                    if(webResponse != null)
                    {
                        if (webResponse.StatusCode == HttpStatusCode.NotFound)
                        {
                            Logger.Info("DownloadTtaUpdateTask: completed with status NotFound when accessing s3");
                            return new TaskResult(TaskResultType.Success);
                        }
                    }
                }
                // Every other web failure is reported before the Error result is built.
                ReportMsiDownloadFailure(e, releaseName);
                Logger.Info("DownloadTtaUpdateTask: completed");
                return HandleTaskException("Received WebException when attempting to retrieve release information", e);
            }
            catch (Exception e)
            {
                ReportMsiDownloadFailure(e, releaseName);
                Logger.Info("DownloadTtaUpdateTask: completed");
                return HandleTaskException("Received Exception when attempting to retrieve release information", e);
            }
            
            // Only reached after FileToDownload has been set from the Location header.
            TaskResult downloadResult = base.Execute();
            if(downloadResult.Failed)
            {
                // When the base download fails, HandleTaskException has attached the exception to
                // the result, and that exception is what gets reported.
                ReportMsiDownloadFailure(downloadResult.AssociatedException, releaseName);
            }
            
            Logger.Info("DownloadTtaUpdateTask: completed");
            return downloadResult;
        }
        
        private HttpWebResponse GetMsiFileLink()
        {
            // The instance id is appended as the only query parameter; a release URL R and an id
            // 42 give "R?ttaId=42".
            var downloadUrl = _configurationProvider.TtaUpdateManagementReleaseUrl + "?ttaId=" + _configurationProvider.TtaInstanceId;
            var request = _requestFactory.BasicRequest(downloadUrl, true, _configurationProvider.TtaUpdateManagementAuthHeaders);
                    
            return (HttpWebResponse) request.GetResponse();
        }
        
        /// <summary>
        /// Tries the release-specific failure URL only when a release name is known, using the auth
        /// headers and a form body. If that isn't tried or returns false, it falls back to the
        /// on-prem endpoint with telemetry headers and no body. Reporting errors are logged and
        /// swallowed.
        /// </summary>
        private void ReportMsiDownloadFailure(Exception exception, string releaseName)
        {
            Logger.InfoFormat("Problem downloading release '{0}' - message {1}", releaseName, exception.Message);

            bool statusReported = false;
            
            if(null != releaseName)
            {
                statusReported = ReportMsiDownloadFailureAgainstUrl(exception, _configurationProvider.TtaUpdateManagementMsiDownloadFailedUrl,
                                                     releaseName, _configurationProvider.TtaUpdateManagementAuthHeaders, true);
            }
            if (!statusReported)
            {                                      
                ReportMsiDownloadFailureAgainstUrl(exception, _configurationProvider.TtaUpdateManagementOnPremFailureEndpoint,
                                                    releaseName, _updaterTelemetry.GetTelemetryDataAsHttpHeaders(), false);                
            }
        }

        private bool ReportMsiDownloadFailureAgainstUrl(Exception e, string reportUrl, string releaseName,
                                                        NameValueCollection headers, bool includeBody)
        {
            try
            {
                // Before the Location header is read, the failed URL is the release URL; after it,
                // the failed URL is the MSI address.
                var url = FileToDownload == null ?
                    _configurationProvider.TtaUpdateManagementReleaseUrl :
                    FileToDownload;
                // Splits on '?' and '&' and keeps the first token, which drops the query string.
                // For example, "x/a.msi?sig=1&e=2" becomes "x/a.msi".
                string[] tokens = url.Split("?&".ToCharArray());
                var failedUrl = tokens[0];

                var httpStatus = GetHttpStatusForFailedDownload(e);

                var targetUrl = reportUrl;
                var ttaId = _configurationProvider.TtaInstanceId;
                // "unknown" is sent in both the headers and the body when no release name is
                // known.
                releaseName = releaseName == null ? "unknown" : releaseName;

                var request = _requestFactory.BasicRequest(targetUrl, true, headers);

                request.Method = "POST";

                // Both endpoints receive these details as headers; only the release-specific one
                // also gets a body.
                request.Headers.Add("Error-Class", e.GetType().Name);
                request.Headers.Add("Error-Message", e.Message);
                request.Headers.Add("Failed-URL", failedUrl);
                request.Headers.Add("Failed-HTTP-Status", httpStatus);
                request.Headers.Add("Release-Name", releaseName);

                byte[] data;

                if(includeBody)
                {
                    // Values are inserted as they are, and Encoding.ASCII turns any non-ASCII
                    // character into '?'.
                    data = Encoding.ASCII.GetBytes(string.Format(
                            "ttaId={0}&releaseName={1}&httpStatus={2}&downloadUrl={3}&message={4}",
                            ttaId, releaseName, httpStatus, failedUrl, e.Message));

                    request.ContentType = "application/x-www-form-urlencoded";
                    // ContentLength must match the body bytes and be set before GetRequestStream
                    // opens the stream.
                    request.ContentLength = data.Length;
                    using (var requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(data, 0, data.Length);
                    }
                }
                else
                {
                    // Declares an empty body for the POST.
                    request.ContentLength = 0;
                }

                Logger.InfoFormat("Reporting failed MSI download for release '{0}', URL '{1}', httpStatus '{2}'", releaseName, failedUrl, httpStatus);
                // Disposing the response releases the connection. Its status is only logged; a
                // report counts as failed only when an exception is thrown, including one that
                // GetResponse throws for an error status.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    Logger.InfoFormat("Reported MSI download failure with status {0}.", response.StatusCode);
                }
                // A true result tells ReportMsiDownloadFailure to skip the fallback endpoint.
                return true;
            }
            catch (Exception failEx)
            {
                Logger.InfoFormat("Failed to report MSI download fail against URL {0} - error was {1}", reportUrl, failEx.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the WebExceptionStatus name, such as "ProtocolError" or "Timeout", for web
        /// failures, and "unknown" for any other exception type. It is not the numeric HTTP status
        /// code.
        /// </summary>
        private static string GetHttpStatusForFailedDownload(Exception e)
        {
            string httpStatus = "unknown";
            if (e is WebException)
            {
                WebException webException = e as WebException;
                httpStatus = webException.Status.ToString();
            }
            return httpStatus;
        }
    }
}
