using System.Collections.Generic;

namespace Mivolin.Terminal.Adapter.Install.Framework
{
    public interface IBackupTaskRunner
    {
        /// <summary>
        /// Runs tasks, then backupTasks when tasks ended in error.
        /// </summary>
        void RunTasks(IList<ITask> tasks, IList<ITask> backupTasks);
    }
}
