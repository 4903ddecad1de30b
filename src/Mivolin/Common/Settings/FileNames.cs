/*
 * Holds the file watcher's executable name as a compile-time constant.
 */
using Mivolin.Common.Utility;

namespace Mivolin.Common.Settings
{
    [CoverageEx]
    public static class FileNames
    {
        public const string FILE_WATCHER = "Mivolin.Terminal.Adapter.FileWatcher.exe";
    }
}
