/*
 * Runs a main task list and, if it leaves a nonzero Environment.ExitCode, logs the switch and runs
 * a second list as a fallback. This relies on the base RunTasks resetting ExitCode to 0 at its
 * start and NotifyError setting it to 1.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using log4net;

namespace Mivolin.Terminal.Adapter.Install.Framework
{
    public class BackupTaskRunner : TaskRunner, IBackupTaskRunner
    {
        private readonly ILog _logger;

        public BackupTaskRunner(ILog logger, bool displayPopups, string programName) : base(displayPopups, programName)
        {
            _logger = logger;
        }

        public void RunTasks(IList<ITask> tasks, IList<ITask> backupTasks)
        {
            RunTasks(tasks);
            // A Stop result leaves ExitCode at 0, so only an error triggers the fallback.
            if (Environment.ExitCode != 0) {
                _logger.Info("Updater: Main updater tasks failed - falling back to legacy updater tasks");
                RunTasks(backupTasks);
            }
        }
    }
}
