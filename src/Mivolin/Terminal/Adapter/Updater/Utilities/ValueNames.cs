/*
 * Declares four string constants, each naming an installer or version value.
 */
namespace Mivolin.Terminal.Adapter.Updater.Utilities
{
    public class ValueNames
    {
        public const string PROCESS_EXIT_CODE = "InstallerExitCode";
        public const string INSTALLER_PATH = "InstallerPath";
        public const string VERSION_NUMBER = "VersionNumber";
        public const string VERSION_CHECK_FILE = "VersionCheckFile";
    }
}
