/*
 * Checks that the updater can reach the primary telemetry URL. Once that request succeeds, it
 * moves an outdated integration server setting in the registry to the current production URL. If
 * the primary request throws, the registry is left alone, and the error type and message are added
 * to the telemetry headers before a request to the fallback URL. The task reports Success in every
 * case, so connectivity problems show up only in the logs and on the server side.
 */
using System;
using System.Collections.Specialized;
using Mivolin.Common.Network;
using Mivolin.Common.Settings;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Terminal.Adapter.Install.Framework;
using Mivolin.Terminal.Adapter.Updater.Utilities;

namespace Mivolin.Terminal.Adapter.Updater.Tasks
{
    public class VerifyServerConnectivityTask : Task
    {
        private readonly IUpdaterTelemetry _updaterTelemetry;
        private readonly ITextDownloader _textDownloader;
        private readonly IRegistryEditor _registryEditor;
        private readonly NameValueCollection _telemetryData;

        private string _updateSuccessUrl;
        private string _updateFailureUrl;
        private string _currentIntegrationServer;

        public VerifyServerConnectivityTask(IUpdaterTelemetry updaterTelemetry, ITextDownloader textDownloader, IRegistryEditor registryEditor)
        {
            _updaterTelemetry = updaterTelemetry;
            _textDownloader = textDownloader;
            _registryEditor = registryEditor;
            // The header-form telemetry and the current integration URL are read once, when the
            // task is constructed, not when it runs.
            _telemetryData = _updaterTelemetry.GetTelemetryDataAsHttpHeaders();

            _updateSuccessUrl = IntegrationServers.TELEMETRY_2020_SUCCESS;
            _updateFailureUrl = IntegrationServers.TELEMETRY_2020_FALLBACK;
            _currentIntegrationServer = _registryEditor.GetRegistryValue(RegistryKeys.INTEGRATION_SERVER_URL);
        }

        public override TaskResult Execute()
        {
            Logger.Info("VerifyServerConnectivityTask: started");
            Logger.InfoFormat("Update primary telemetry URL is configured to [{0}].", _updateSuccessUrl);
            Logger.InfoFormat("Update fallback URL is configured to [{0}].", _updateFailureUrl);
            Logger.InfoFormat("Current integration URL is configured to [{0}].", _currentIntegrationServer);

            try
            {
                _textDownloader.DownloadText(_updateSuccessUrl, _telemetryData);

                // These are substring matches, so any stored URL that contains either older host
                // is replaced by the full current production URL.
                if (_currentIntegrationServer.Contains("integration.mivolin.com") || 
                    _currentIntegrationServer.Contains(IntegrationServers.PRE_AUGUST2018_PRODUCTION))
                {
                    _registryEditor.SetRegistryValue(RegistryKeys.INTEGRATION_SERVER_URL, IntegrationServers.POST_JAN2020_PRODUCTION);
                    Logger.InfoFormat("Successfully changed integration URL from [{0}] to [{1}].", _currentIntegrationServer, IntegrationServers.POST_JAN2020_PRODUCTION);
                }
            }
            catch (Exception e)
            {
                // The error entries go into the same collection the constructor built, so the
                // fallback request carries the normal telemetry plus these two entries.
                _telemetryData.Add("Error-Class", e.GetType().Name);
                _telemetryData.Add("Error-Message", e.Message);
                try
                {
                    Logger.InfoFormat("Error hitting telemetry endpoint, error was: {0}", e.Message);
                    _textDownloader.DownloadText(_updateFailureUrl, _telemetryData);
                }
                catch (Exception ex)
                {
                    Logger.InfoFormat("Error hitting fallback endpoint, error was: {0}", ex.Message);
                }
            }

            Logger.Info("VerifyServerConnectivityTask: completed");

            return new TaskResult(TaskResultType.Success);
        }
    }
}
