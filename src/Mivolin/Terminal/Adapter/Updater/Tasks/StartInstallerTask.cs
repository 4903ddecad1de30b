/*
 * Runs an MSI installer silently through msiexec, using the installer path an earlier task left in
 * Values. Afterwards it copies msiexec's log file line by line into the updater log.
 */
using System.IO;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.Install.Framework;
using Mivolin.Terminal.Adapter.Install.Framework.Tasks;
using Mivolin.Terminal.Adapter.Updater.Utilities;

namespace Mivolin.Terminal.Adapter.Updater.Tasks
{
    public class StartInstallerTask : RunProgramTask
    {
        public StartInstallerTask(IProcessStarter processStarter) : base(processStarter)
        {
        }

        public override TaskResult Execute()
        {
            Logger.Info("StartInstallerTask: started.");

            FileToRun = "msiexec.exe";

            var logPath = Path.GetDirectoryName(Values[ValueNames.INSTALLER_PATH]) + "\\MSI_Install_Log.txt";
            
            // Installs quietly with no restart. Errors are logged to a file beside the installer,
            // so dir\setup.msi logs to dir\MSI_Install_Log.txt.
            ArgsForRun = string.Format("/qn /le! \"{1}\" /i \"{0}\" /norestart", Values[ValueNames.INSTALLER_PATH], logPath);

            Logger.InfoFormat("StartInstallerTask: File to run is '{0}' with args '{1}'", FileToRun, ArgsForRun);

            Logger.Info("StartInstallerTask: finished");

            var result = base.Execute();

            // The log is read whatever result the run produced, including errors and exceptions.
            if (File.Exists(logPath))
            {
                
                using (var sr = new StreamReader(logPath))
                {
                    while (!sr.EndOfStream)
                    {
                        Logger.InfoFormat("msi log: {0}", sr.ReadLine());
                    }
                }
            }
            

            return result;
        }
    }
}
