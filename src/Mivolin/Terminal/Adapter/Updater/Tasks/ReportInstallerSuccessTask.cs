/*
 * Posts the installer's outcome to the update-management deployment-info URL as a form body
 * holding the instance id, the release name and the installer exit code. The exit code comes from
 * the process-exit-code value left by an earlier step. The release name comes from configuration,
 * where DownloadTtaUpdateTask stored it. Whatever exit code is stored gets reported. Only a 200
 * response counts as success; any exception, including the one thrown for another status, becomes
 * an Error result.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Mivolin.Common.Network;
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Terminal.Adapter.Install.Framework;
using Mivolin.Terminal.Adapter.Updater.Utilities;

namespace Mivolin.Terminal.Adapter.Updater.Tasks
{
    public class ReportInstallerSuccessTask : Task
    {
        private readonly IMivolinConfigurationProvider _configurationProvider;
        private readonly IRequestFactory _requestFactory;

        public ReportInstallerSuccessTask(IMivolinConfigurationProvider configurationProvider, IRequestFactory requestFactory)
        {
            _configurationProvider = configurationProvider;
            _requestFactory = requestFactory;
        }

        public override TaskResult Execute()
        {
            Logger.Info("ReportInstallerSuccessTask: started.");
            TaskResult result = Success();
            try
            {
                string url = _configurationProvider.TtaUpdateManagementDeploymentInfoUrl;
                String exitCode = Values[ValueNames.PROCESS_EXIT_CODE];
                // A null release name formats as an empty string in the body.
                String releaseName = _configurationProvider.TtaUpdateManagementUpdateReleaseName;
                string ttaId = _configurationProvider.TtaInstanceId;
                
                // An ASCII form body with the values inserted as they are. For example, id 42,
                // release R1 and exit code 0 give "ttaId=42&releaseName=R1&installerExitCode=0".
                byte[] data = Encoding.ASCII.GetBytes( String.Format("ttaId={0}&releaseName={1}&installerExitCode={2}", ttaId, releaseName, exitCode) );
                
                WebRequest request = _requestFactory.BasicRequest(url, true, _configurationProvider.TtaUpdateManagementAuthHeaders);
                request.Method = "POST";
                // ContentLength must equal the body length and be set before GetRequestStream is
                // called.
                request.ContentLength = data.Length;
                request.ContentType = "application/x-www-form-urlencoded";
                    
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                Logger.InfoFormat("Reporting installation status. Process exit code was {0}", exitCode);
                
                using (var webResponse = (HttpWebResponse) request.GetResponse())
                {
                    HttpStatusCode statusCode = webResponse.StatusCode;
                    // Any status other than 200, even another 2xx status, is thrown and ends as an
                    // Error. GetResponse itself already throws for error statuses.
                    if (!statusCode.Equals(HttpStatusCode.OK))
                    {
                        throw new WebRequestException(webResponse, statusCode);
                    }
                }
            }
            catch (Exception e)
            {
                // The error text includes the whole exception through its ToString, stack trace
                // included.
                result = Error(string.Format("Fail to report telemetry. Exception: {0}", e));
                Logger.InfoFormat("Problem reporting installation status. Exception: {0}.", e);
            }
            Logger.Info("ReportInstallerSuccessTask: completed");

            return result;
        }
    }
}
