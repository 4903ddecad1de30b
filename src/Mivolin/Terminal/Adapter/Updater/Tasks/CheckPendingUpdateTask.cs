/*
 * Looks in the update-management download folder for a full installer MSI left there earlier. If
 * it finds one, it renames it to a fixed in-progress name and publishes that path under the
 * installer-path value for later steps. If no file is there, the step returns Stop, which ends the
 * run without an error. Any file-system exception becomes an Error result. This is the folder and
 * file name that DownloadTtaUpdateTask writes to.
 */
using System;
using System.IO;
using Mivolin.Common.Setup;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Terminal.Adapter.Install.Framework;
using Mivolin.Terminal.Adapter.Updater.Utilities;

namespace Mivolin.Terminal.Adapter.Updater.Tasks
{
    public class CheckPendingUpdateTask : Task
    {
        private readonly IMivolinConfigurationProvider _configurationProvider;

        public CheckPendingUpdateTask(IMivolinConfigurationProvider configurationProvider)
        {
            _configurationProvider = configurationProvider;
        }

        public override TaskResult Execute()
        {
            Logger.Info("CheckPendingUpdateTask: started");
            TaskResult result;
            try
            {
                var updateManagementDirectory = _configurationProvider.TtaUpdateManagementDownloadLocation;
                var msiNameForDownload = SetupSettings.FULL_TTA_MSI_FILENAME;
                var checkPath = Path.Combine(updateManagementDirectory, msiNameForDownload);
                if (File.Exists(checkPath))
                {
                    Logger.InfoFormat("Update file {0} found at {1}, renaming and proceeding with install", msiNameForDownload, updateManagementDirectory);
                    // After the rename the file no longer matches the pending name, so a later
                    // check won't pick up the same installer again.
                    var installerPath = Path.Combine(updateManagementDirectory, "InProgress_Installer(MivolinTerminalAdapter).msi");
                    // A leftover in-progress file from an earlier run is deleted first because
                    // File.Move throws if the target already exists.
                    if (File.Exists(installerPath))
                    {
                        File.Delete(installerPath);
                    }
                    File.Move(checkPath, installerPath);
                    // RemoveInstallerTask reads this value later to delete the renamed file.
                    Values[ValueNames.INSTALLER_PATH] = installerPath;
                    result = Success();
                }
                else
                {
                    Logger.Info("CheckPendingUpdateTask: no updates found. Bailing out");
                    // Stop rather than Error, because having nothing pending is a normal outcome.
                    result = Stop("No new updates available.");
                }
            }
            catch (Exception e)
            {
                result = HandleTaskException("An error occured while checking for a pending update.", e);
            }
            Logger.Info("CheckPendingUpdateTask completed");
            return result;
        }
    }
}
