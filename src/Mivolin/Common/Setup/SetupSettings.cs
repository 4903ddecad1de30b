/*
 * Holds update-setup constants: a base download folder URL and the file names of the full adapter
 * installer and the updater installer.
 */
using Mivolin.Common.Utility;

namespace Mivolin.Common.Setup
{
    [CoverageEx]
    public static class SetupSettings
    {
        /// <summary>
        /// Ends with a slash, so a file name can be appended without adding a separator.
        /// </summary>
        public const string UPDATE_TTA_BASE_FOLDER =
            "https://integrationdownloads.example/TerminalAdapter/";

        public const string FULL_TTA_MSI_FILENAME = "Installer(MivolinTerminalAdapter).msi";

        public const string UPDATER_MSI_FILENAME = "Installer(MivolinUpdateManagement).msi";
    }
}
