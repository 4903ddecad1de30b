/*
 * Sends the updater's telemetry to the configured telemetry URL as a URL-encoded form POST and
 * turns the outcome into a task result. The form body comes from the form-field variant of the
 * telemetry data, and the request carries the configured auth headers. If anything throws, the
 * failure becomes the result and the task then makes a second, best-effort POST to a
 * failure-reporting endpoint. That POST carries the header variant of the telemetry plus the error
 * details in headers. The HTTP response is closed in a finally block on every path.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Mivolin.Common.Network;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Terminal.Adapter.Install.Framework;
using Mivolin.Terminal.Adapter.Updater.Utilities;

namespace Mivolin.Terminal.Adapter.Updater.Tasks
{
    public class ReportTelemetryTask : Task
    {
        private readonly IUpdaterTelemetry _updaterTelemetry;
        private readonly IMivolinConfigurationProvider _configurationProvider;
        private readonly IRequestFactory _requestFactory;

        private string _telemetryUrl;
        private NameValueCollection _telemetryData;

        public ReportTelemetryTask(IUpdaterTelemetry updaterTelemetry, IMivolinConfigurationProvider configurationProvider, IRequestFactory requestFactory)
        {
            _updaterTelemetry = updaterTelemetry;
            _configurationProvider = configurationProvider;
            _requestFactory = requestFactory;
        }

        public override TaskResult Execute()
        {
            Logger.Info("ReportTelemetryTask: started");

            HttpWebResponse webResponse = null;
            var taskResult = Success();

            _telemetryUrl = _configurationProvider.TtaUpdateManagementTelemetryUrl;
            _telemetryData = _updaterTelemetry.GetTelemetryDataAsPostData();

            try
            {
                var postData = ConvertToFormDataString(_telemetryData);
                // EscapeDataString has already percent-encoded every non-ASCII character, so ASCII
                // encoding loses nothing and the byte count matches ContentLength.
                var dataStream = Encoding.ASCII.GetBytes(postData);

                var authHeaders = _configurationProvider.TtaUpdateManagementAuthHeaders;
                Logger.InfoFormat("Updater: Reporting telemetry - auth headers mids: " + authHeaders["X-Mivolin-Mids"] + @" tids: " + authHeaders["X-Mivolin-Tids"]);

                var webRequest = _requestFactory.BasicRequest(_telemetryUrl, checkMivolinDomain: true, extraHeaders: authHeaders);
                webRequest.ContentLength = dataStream.Length;
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.Method = "POST";

                using (var requestStream = webRequest.GetRequestStream())
                {
                    requestStream.Write(dataStream, 0, dataStream.Length);
                }

                if (webRequest != null)
                {
                    webResponse = (HttpWebResponse) webRequest.GetResponse();

                    var statusCode = webResponse.StatusCode;
                    // Only HTTP 200 counts as success. A non-OK status that comes back without
                    // throwing becomes an Error result, while a failure that throws goes through
                    // the catch.
                    if (!statusCode.Equals(HttpStatusCode.OK))
                    {
                        taskResult = Error(string.Format("Fail to report telemetry. StatusCode: {0}", statusCode));
                    }
                }
            }
            catch (System.Exception e)
            {
                taskResult = HandleTaskException("Fail to report telemetry", e);
                // Runs after the result is set and swallows its own exceptions, so a failed
                // failure report never changes the result this task returns.
                ReportTelemetryPostFailure(e, _configurationProvider.TtaUpdateManagementOnPremFailureEndpoint, _telemetryUrl);
            }
            finally
            {
                if (webResponse != null)
                    webResponse.Close();
            }
            
            Logger.Info("ReportTelemetryTask: completed");

            return taskResult;
        }

        /// <summary>
        /// Joins every value of every key as key=value pairs separated by ampersands, escaping both
        /// sides. For example, a=[1,2] and b=["x y"] give "a=1&amp;a=2&amp;b=x%20y". The trailing
        /// ampersand is cut off, and null or empty input gives an empty string.
        /// </summary>
        private string ConvertToFormDataString(NameValueCollection telemetryData)
        {
            string formData = string.Empty;
            if (telemetryData != null && telemetryData.Count > 0)
            {
                foreach (var key in telemetryData)
                {
                    foreach (var value in telemetryData.GetValues(key.ToString()))
                    {
                        formData += Uri.EscapeDataString(key.ToString()) + "=" + Uri.EscapeDataString(value) + "&";
                    }
                }
                formData = formData.Substring(0, formData.Length - 1);
            }
            return formData;
        }

        /// <summary>
        /// Sends the report with an empty body: the exception type, its message, the URL that
        /// failed and its status all travel in request headers. Returns true when the report gets a
        /// response and false when sending it throws.
        /// </summary>
        private bool ReportTelemetryPostFailure(System.Exception exception, string reportUrl, string failedUrl)
        {
            try
            {
                var httpStatus = GetHttpStatusForFailedDownload(exception);
                var request = _requestFactory.BasicRequest(reportUrl, checkMivolinDomain: true, extraHeaders: _updaterTelemetry.GetTelemetryDataAsHttpHeaders());
                request.Method = "POST";
                request.ContentLength = 0;
                request.Headers.Add("Error-Class", exception.GetType().Name);
                request.Headers.Add("Error-Message", exception.Message);
                request.Headers.Add("Failed-URL", failedUrl);
                request.Headers.Add("Failed-HTTP-Status", httpStatus);

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    Logger.InfoFormat("Reported failed telemetry upload with status {0}.", response.StatusCode);
                }
                return true;
            }
            catch (System.Exception ex)
            {
                Logger.InfoFormat("Failed to report failed telemetry against URL {0} - error was {1}", reportUrl, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Gives the WebException status name, such as "Timeout" or "ProtocolError", or "unknown"
        /// for any other exception type.
        /// </summary>
        private static string GetHttpStatusForFailedDownload(System.Exception e)
        {
            var httpStatus = "unknown";
            if (e is WebException)
            {
                var webException = e as WebException;
                httpStatus = webException.Status.ToString();
            }
            return httpStatus;
        }
    }
}
