/*
 * Contract for checking whether processes with a given name are running, including whether more
 * than one instance is running, and for starting executables with or without waiting for exit.
 */
namespace Mivolin.Common.Utility
{
    public interface IProcessManager
    {
        bool IsProcessRunning(string processName);

        bool IsMoreThanOneProcessRunning(string processName);

        void StartProcess(string fileName);
        void StartProcessWaitForExit(string fileName, string[] arguments);
    }
}
