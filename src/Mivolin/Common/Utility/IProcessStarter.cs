/*
 * Contract for starting a process, with or without waiting, where each call returns an int.
 */
namespace Mivolin.Common.Utility
{
    public interface IProcessStarter
    {
        int StartProcess(string filePath);

        int StartProcessWait(string filePath, string arguments);
    }
}
