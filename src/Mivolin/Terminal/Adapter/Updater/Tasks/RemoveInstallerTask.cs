/*
 * Deletes the installer file whose path an earlier step stored under the installer-path value, if
 * that file still exists. A missing file is not an error. Any exception from the lookup or the
 * deletion becomes an Error result.
 */
using System;
using System.IO;
using Mivolin.Terminal.Adapter.Install.Framework;
using Mivolin.Terminal.Adapter.Updater.Utilities;

namespace Mivolin.Terminal.Adapter.Updater.Tasks
{
    public class RemoveInstallerTask : Task
    {
        public override TaskResult Execute()
        {
            Logger.Info("RemoveInstallerTask: started");

            // Starts as Success, so an absent file leaves the result unchanged.
            TaskResult result = Success();
            try
            {
                var installerToDelete = Values[ValueNames.INSTALLER_PATH];
                if (File.Exists(installerToDelete))
                {
                    Logger.InfoFormat("Removing installer file found at {0}", installerToDelete);
                    File.Delete(installerToDelete);
                }
            }
            catch (Exception e)
            {
                result = HandleTaskException("An error occured while checking if the user was an administrator. Please make sure you're running this as an Administrator.", e);
            }
            Logger.Info("RemoveInstallerTask completed");

            return result;
        }
    }
}
