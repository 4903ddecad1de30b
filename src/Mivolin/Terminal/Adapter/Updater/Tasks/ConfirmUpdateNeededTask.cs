/*
 * Decides whether an update is available. It compares a version string downloaded from a URL
 * stored in the registry with the version of a locally installed file. The server version picks
 * the local file: one with a revision component is compared with Updater.exe, and otherwise with
 * the main integration DLL under Bin. When the server version is newer, it stores that version and
 * the chosen file name in Values for DownloadInstallerTask and returns Success. An equal or older
 * version gives Stop, and any exception gives an Error result.
 */
using System;
using System.IO;
using Mivolin.Common.Network;
using Mivolin.Common.Settings;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.Install.Framework;
using Mivolin.Terminal.Adapter.Updater.Utilities;

namespace Mivolin.Terminal.Adapter.Updater.Tasks
{
    public class ConfirmUpdateNeededTask : Task
    {
        private readonly IRegistryEditor _registryEditor;
        private readonly ITextDownloader _textDownloader;
        private readonly IUpdaterTelemetry _updaterTelemetry;
        /// <summary>
        /// These three fields are overwritten on each Execute and only carry values between Execute
        /// and its helpers.
        /// </summary>
        private string _latestVersionFileUrl;
        private string _versionFilePath;
        private MivolinVersion _localVersionNumber;

        public ConfirmUpdateNeededTask(IRegistryEditor registryEditor, ITextDownloader textDownloader, IUpdaterTelemetry updaterTelemetry)
        {
            _registryEditor = registryEditor;
            _textDownloader = textDownloader;
            _updaterTelemetry = updaterTelemetry;
        }

        public override TaskResult Execute()
        {
            Logger.Info("ConfirmUpdateNeededTask: started");

            TaskResult result;
            try
            {
                _latestVersionFileUrl = _registryEditor.GetRegistryValue(RegistryKeys.UPDATE_VERSION_FILE_LOCATION);
                // Telemetry goes as HTTP headers on the version-file request.
                var telemetryHeaders = _updaterTelemetry.GetTelemetryDataAsHttpHeaders();
                
                // The downloaded text is parsed by the MivolinVersion constructor; any exception
                // from the download or the parse ends in the catch below as an Error.
                MivolinVersion serverVersionNumber = new MivolinVersion(_textDownloader.DownloadText(_latestVersionFileUrl, telemetryHeaders));
                // Must run before the comparison, because it sets _localVersionNumber and the
                // version-check-file value that the log lines read.
                ExtractLocalFileVersion(serverVersionNumber);

                // Strictly greater: an equal version gives Stop, so the same version is never
                // offered again.
                if (serverVersionNumber > _localVersionNumber)
                {
                    // DownloadInstallerTask reads this to build the download address.
                    Values[ValueNames.VERSION_NUMBER] = serverVersionNumber.ToString();
                    result = Success();
                    Logger.InfoFormat("Current Version ({0}): '{1}', New Version Available: '{2}'", Values[ValueNames.VERSION_CHECK_FILE], _localVersionNumber.ToString(), serverVersionNumber.ToString());
                }
                else
                {
                    result = Stop("No new updates available.");
                    Logger.InfoFormat("Current Version ({0}): '{1}', No new updates available", Values[ValueNames.VERSION_CHECK_FILE], _localVersionNumber.ToString());
                }
            }
            catch (Exception e)
            {
                result = HandleTaskException("An error occurred while checking for a new version.", e);
            }

            Logger.Info("ConfirmUpdateNeeded: finished");
            return result;
        }

        private void ExtractLocalFileVersion(MivolinVersion serverVersionNumber)
        {
            _versionFilePath = GetFilePathForVersionCheck(serverVersionNumber);
            // Only the file name is stored. That name selects the version reader here and selects
            // the MSI in DownloadInstallerTask.
            Values[ValueNames.VERSION_CHECK_FILE] = Path.GetFileName(_versionFilePath);

            // The choice between FileVersionNumber and VersionNumber rests only on this exact,
            // case-sensitive file name match.
            if (Values[ValueNames.VERSION_CHECK_FILE] == "Updater.exe")
            {
                _localVersionNumber = MivolinVersion.FileVersionNumber(_versionFilePath);
            }
            else
            {
                _localVersionNumber = MivolinVersion.VersionNumber(_versionFilePath);
            }
        }

        private string GetFilePathForVersionCheck(MivolinVersion serverVersionNumber)
        {
            // Reads InstallDir under the local-machine key and joins paths with backslashes. For
            // example, an InstallDir of "C:\TTA" gives "C:\TTA\Updater.exe" or
            // "C:\TTA\Bin\Mivolin.Integ.dll".
            var installDir = _registryEditor.GetRegistryValue(RegistryKeys.LOCAL_MACHINE_TTA, "InstallDir");
            if (serverVersionNumber.HasRevisionComponent)
            {
                return installDir + "\\Updater.exe";
            }
            return installDir + "\\Bin\\Mivolin.Integ.dll";
        }
    }
}
