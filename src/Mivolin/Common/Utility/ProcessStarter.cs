using System.Diagnostics;
using System.IO;

namespace Mivolin.Common.Utility
{
    public class ProcessStarter : IProcessStarter
    {
        /// <summary>
        /// Starts the file without waiting and returns the new process id. Arguments may follow
        /// the file name, so "C:\Program Files\Updater.exe /update" starts Updater.exe with
        /// "/update".
        /// </summary>
        public int StartProcess(string filePath)
        {
            var file = filePath;
            var arguments = string.Empty;
            for (var space = filePath.LastIndexOf(' '); space > 0 && !File.Exists(file); space = filePath.LastIndexOf(' ', space - 1))
            {
                file = filePath.Substring(0, space);
                arguments = filePath.Substring(space + 1);
            }

            if (!File.Exists(file))
            {
                file = filePath;
                arguments = string.Empty;
            }

            return Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false }).Id;
        }

        /// <summary>
        /// Starts the file with the arguments, waits for it to exit and returns its exit code.
        /// </summary>
        public int StartProcessWait(string filePath, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(filePath, arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }
    }
}
