/*
 * Runs a list of tasks, with no backup tasks to fall back on.
 */
using System.Collections.Generic;

namespace Mivolin.Terminal.Adapter.Install.Framework
{
    public interface ITaskRunner
    {
        void RunTasks(IList<ITask> tasks);
    }
}
