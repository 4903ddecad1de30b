/*
 * Downloads the installer MSI for the version that ConfirmUpdateNeededTask found into a new
 * temporary directory, using the download logic inherited from DownloadFileTask. It needs the
 * version-number and version-check-file values from that earlier step. It builds the download
 * address from them and sends telemetry headers with the request. CleanUp then records the
 * expected MSI location under the installer-path value.
 */
using System;
using System.IO;
using Mivolin.Common.Setup;
using Mivolin.Common.Settings;
using Mivolin.Common.IO;
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Terminal.Adapter.Install.Framework;
using Mivolin.Terminal.Adapter.Install.Framework.Tasks;
using Mivolin.Terminal.Adapter.Updater.Utilities;

namespace Mivolin.Terminal.Adapter.Updater.Tasks
{
    public class DownloadInstallerTask : DownloadFileTask
    {
        private readonly IMivolinConfigurationProvider _config;
        private readonly IUpdaterTelemetry _updaterTelemetry;

        public DownloadInstallerTask(IMivolinConfigurationProvider configurationProvider, IUpdaterTelemetry updaterTelemetry)
        {
            _config = configurationProvider;
            _updaterTelemetry = updaterTelemetry;

            // Each constructed instance gets its own new temporary directory, made before Execute
            // runs.
            DestinationDirectory = new FileManager().CreateTemporaryDirectory();
        }

        public override TaskResult Execute()
        {
            Logger.Info("DownloadInstallerTask: started");

            ExtraHeaders = _updaterTelemetry.GetTelemetryDataAsHttpHeaders();
            var msiNameForDownload = GetMsiFilenameForDownload();
            // The address is a fixed base, then the version, then the MSI name. This runs before
            // base.Execute, so an exception here is not turned into a TaskResult.
            FileToDownload = String.Format("{0}{1}/{2}", "https://integrationdownloads.example/MivolinTerminalAdapter/", Values[ValueNames.VERSION_NUMBER], msiNameForDownload);

            // LocalFileName is never set, so the base saves the file under the last segment of
            // FileToDownload.
            var result = base.Execute();
            
            Logger.Info("DownloadInstallerTask: completed");
            return result;
        }

        public override void CleanUp()
        {
            // Builds the path from the last segment of FileToDownload, which matches the name the
            // base saved under. It sets the value whatever the download's outcome was.
            Values[ValueNames.INSTALLER_PATH] = DestinationDirectory.FullName + Path.DirectorySeparatorChar + Path.GetFileName(FileToDownload);
        }
        
        private string GetMsiFilenameForDownload()
        {
            // When the version check used Updater.exe, only the updater package is fetched;
            // otherwise the full MSI is fetched.
            if (Values[ValueNames.VERSION_CHECK_FILE] == "Updater.exe")
            {
                return SetupSettings.UPDATER_MSI_FILENAME;
            }
            return SetupSettings.FULL_TTA_MSI_FILENAME;
        }
    }
}
