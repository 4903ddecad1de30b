using System.Collections.Generic;

namespace Mivolin.Terminal.Adapter.Install.Framework
{
    /// <summary>
    /// One step of an install or update run. Values is shared by every task of a run.
    /// </summary>
    public interface ITask
    {
        IDictionary<string, string> Values { get; set; }

        TaskResult Execute();

        /// <summary>
        /// Runs after Execute whatever its result.
        /// </summary>
        void CleanUp();
    }
}
