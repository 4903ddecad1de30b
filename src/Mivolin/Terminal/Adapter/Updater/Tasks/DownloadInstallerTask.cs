using System;
using System.IO;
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

            DestinationDirectory = new FileManager().CreateTemporaryDirectory();
        }

        public override TaskResult Execute()
        {
            Logger.Info("DownloadInstallerTask: started");

            ExtraHeaders = _updaterTelemetry.GetTelemetryDataAsHttpHeaders();
            var msiNameForDownload = GetMsiFilenameForDownload();
            FileToDownload = String.Format("{0}{1}/{2}", "https://integrationdownloads.example/MivolinTerminalAdapter/", Values["VersionNumber"], msiNameForDownload);

            var result = base.Execute();
            
            Logger.Info("DownloadInstallerTask: completed");
            return result;
        }

        public override void CleanUp()
        {
            Values["InstallerPath"] = DestinationDirectory.FullName + Path.DirectorySeparatorChar + Path.GetFileName(FileToDownload);
        }
        
        private string GetMsiFilenameForDownload()
        {
            if (Values["VersionCheckFile"] == "Updater.exe")
            {
                return "Installer(MivolinUpdateManagement).msi";
            }
            return "Installer(MivolinTerminalAdapter).msi";
        }
    }
}
