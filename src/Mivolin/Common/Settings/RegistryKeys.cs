/*
 * Builds registry locations by string concatenation from a few private roots, each ending in a
 * backslash so that pieces join directly. Most public members extend the machine-wide product
 * root, the current-user product root, or one of the machine root's Service, Update and
 * UpdateManagement subkeys. The per-SID methods build the same user values through HKEY_USERS.
 * Every property recomputes its string on each read. A few members break the pattern: some carry
 * bare value names with no key, and some point into Windows' own keys.
 */
using System.Diagnostics.CodeAnalysis;
using Mivolin.Common.IO;

namespace Mivolin.Common.Settings
{
    /// <summary>
    /// Registry locations as single strings: full hive name, key path, then value name after the
    /// last backslash. For example, MERCHANT_ID gives
    /// HKEY_CURRENT_USER\Software\Mivolin\Pos.MerchantID, which is key
    /// HKEY_CURRENT_USER\Software\Mivolin with value Pos.MerchantID.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class RegistryKeys
    {
        /// <summary>
        /// Each hive prefix ends with a backslash, so a key path can follow it without adding a
        /// separator.
        /// </summary>
        private static string USERS_ROOT = @"HKEY_USERS\";
        private static string CURRENT_USER = @"HKEY_CURRENT_USER\";
        private static string LOCAL_MACHINE = @"HKEY_LOCAL_MACHINE\";

        /// <summary>
        /// Relative product key, appended after a hive root or a per-user root.
        /// </summary>
        private static string TTA_ROOT = @"Software\Mivolin\";
        
        /// <summary>
        /// Machine-wide product key ending in a backslash; many members below append only a value
        /// name to it.
        /// </summary>
        public static string LOCAL_MACHINE_TTA { get { return LOCAL_MACHINE + TTA_ROOT; } }

        /// <summary>
        /// A null SID formats as empty text, which leaves two backslashes after the hive name.
        /// S-1-5-21-1 gives HKEY_USERS\S-1-5-21-1\.
        /// </summary>
        public static string GetUserSpecificRoot(string userSid)
        {
            return string.Format(@"{0}{1}\", USERS_ROOT, userSid);
        }

        #region CURRENT_USER

        /// <summary>
        /// Current-user counterpart of LOCAL_MACHINE_TTA; it feeds MERCHANT_ID, POS_NAME,
        /// TERMINAL_ID and the other user-scoped members.
        /// </summary>
        private static string CURRENT_USER_TTA { get { return CURRENT_USER + TTA_ROOT; } }


        #endregion

        #region LOCAL_MACHINE

        /// <summary>
        /// Service, Update and UpdateManagement are subkeys of the machine product key, and only
        /// UPDATE_MANAGEMENT is public.
        /// </summary>
        private static string SERVICE
        {
            get { return LOCAL_MACHINE + TTA_ROOT + @"Service\"; }
        }

        private static string UPDATE
        {
            get { return LOCAL_MACHINE + TTA_ROOT + @"Update\"; }
        }

        public static string UPDATE_MANAGEMENT
        {
            get { return LOCAL_MACHINE + TTA_ROOT + @"UpdateManagement\"; }
        }

        /// <summary>
        /// Nested classes can read the outer private roots directly.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static class FileWatcher
        {
            /// <summary>
            /// FileWatcher settings live under a FileWatcher subkey of the current-user product
            /// key.
            /// </summary>
            private static string CURRENT_USER_FW { get { return CURRENT_USER_TTA + "FileWatcher\\"; } }

            /// <summary>
            /// Points into the machine-wide Windows Run key rather than the product key, and has no
            /// trailing backslash. Registry names ignore case, so SOFTWARE here and Software in the
            /// product root reach the same key.
            /// </summary>
            public static string ENABLED
            { get { return LOCAL_MACHINE + @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"; } }

            public static string FOLDER_PATH
            { get { return CURRENT_USER_FW + "FileWatcher.Path"; } }

        }


        /// <summary>
        /// This and the other LOCAL_MACHINE_TTA members are value names held directly in the
        /// machine product key.
        /// </summary>
        public static string OLD_UPDATE_XML_LOCATION
        { get { return LOCAL_MACHINE_TTA + "Mivolin.Terminal.Adapter.UpdateLocation"; } }

        /// <summary>
        /// ProfileList path ending in a backslash, ready for a SID subkey to be appended.
        /// </summary>
        public static string USER_SIDS
        { get { return LOCAL_MACHINE + @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList\"; } }

        public static string OLD_UPDATE_ALLOWED_XML_LOCATION
        { get { return LOCAL_MACHINE_TTA + "Mivolin.Terminal.Adapter.UpdateAllowedLocation"; } }

        public static string BOOTSTRAPPER_XML_LOCATION
        { get { return LOCAL_MACHINE_TTA + "Mivolin.Terminal.Adapter.BootStrapper.UpdateLocation"; } }

        public static string INTEGRATION_SERVER_URL
        { get { return LOCAL_MACHINE_TTA + "Mivolin.IntegrationServer.Url"; } }

        public static string AFTERPAY_GATEWAY_URL
        { get { return LOCAL_MACHINE_TTA + "Mivolin.AfterpayGateway.Url"; } }

        public static string ALT_PAYMENT_SERVICE_GATEWAY_URL
        { get { return LOCAL_MACHINE_TTA + "Mivolin.AltPaymentServiceGateway.Url"; } }

        public static string LOGGING_CONFIG_LOCATION
        { get { return LOCAL_MACHINE_TTA + "Mivolin.Terminal.Adapter.Logging.Config"; } }

        public static string LOGGING_FILE_LOCATION
        { get { return LOCAL_MACHINE_TTA + "Log.File"; } }

        public static string UPDATE_SERVICE_LOGGING_FILE_LOCATION
        { get { return LOCAL_MACHINE_TTA + "Updater.Log.File"; } }

        public static string TELEMETRY_SERVICE_LOGGING_FILE_LOCATION
        { get { return LOCAL_MACHINE_TTA + "Telemetry.Log.File"; } }

        public static string LOGGING_FILE_UPLOAD_URL
        { get { return LOCAL_MACHINE_TTA + "Log.Url"; } }

        public static string VERSION_NUMBER
        { get { return LOCAL_MACHINE_TTA + "Mivolin.Terminal.Adapter.VersionNumber"; } }

        public static string MERCHANT_ID
        { get { return CURRENT_USER_TTA + "Pos.MerchantID"; } }

        public static string LAST_TRANSACTION_DETAIL
        { get { return CURRENT_USER_TTA + "Last.Transaction.Detail"; } }

        /// <summary>
        /// This and the following LAST_TRANSACTION_ members are bare value names with no hive or
        /// key, so the caller has to supply the key they are read under.
        /// </summary>
        public static string LAST_TRANSACTION_ID
        { get { return "TransactionId"; } }

        public static string LAST_TRANSACTION_AMOUNT
        { get { return "TransactionAmount"; } }

        public static string LAST_TRANSACTION_TYPE
        { get { return "TransactionType"; } }

        public static string LAST_TRANSACTION_CASHOUT_AMOUNT
        { get { return "TransactionCashoutAmount"; } }

        public static string LAST_TRANSACTION_ERROR
        { get { return "TransactionError"; } }

        public static string POS_NAME
        { get { return CURRENT_USER_TTA + "Pos.Name"; } }

        public static string PRINTER_TYPE
        { get { return CURRENT_USER_TTA + "Pos.Printer.Type"; } }

        public static string TERMINAL_ID
        { get { return CURRENT_USER_TTA + "Terminal.ID"; } }

        public static string TERMINAL_KEY
        { get { return CURRENT_USER_TTA + "Terminal.Key"; } }

        /// <summary>
        /// A value in the machine product key itself, not in a subkey.
        /// </summary>
        public static string MIGRATED
        { get { return LOCAL_MACHINE_TTA + "Migrated"; } }

        /// <summary>
        /// The three FILE_TO_RUN values and the hour and minute values all sit in the Service
        /// subkey.
        /// </summary>
        public static string UPDATE_FILE_TO_RUN
        { get { return SERVICE + "File.To.Run"; } }

        public static string TELEMETRY_FILE_TO_RUN
        { get { return SERVICE + "Telemetry.File.To.Run"; } }
        
        public static string FOSSICKER_FILE_TO_RUN
        { get { return SERVICE + "Fossicker.File.To.Run"; } }

        public static string SERVICE_TIME_HOUR
        { get { return SERVICE + "Hour"; } }

        public static string SERVICE_TIME_MINUTE
        { get { return SERVICE + "Minute"; } }

        /// <summary>
        /// Values under the Update subkey. UPDATE_ALLOWED_XML_LOCATION here is separate from
        /// OLD_UPDATE_ALLOWED_XML_LOCATION, which sits one key higher in the machine product key.
        /// </summary>
        public static string UPDATE_VERSION_FILE_LOCATION
        { get { return UPDATE + "Current.Version.File.Location"; } }

        public static string UPDATE_SEVERITY_FILE_LOCATION
        { get { return UPDATE + "Severity.File.Location"; } }

        public static string SHARED_MID_AND_TIDS
        { get { return UPDATE + "MidAndTids"; } }

        public static string UPDATE_ALLOWED_XML_LOCATION
        { get { return UPDATE + "Allowed.XML.Location"; } }

        public static string UPDATE_LAST_RUN_TIME
        { get { return UPDATE + "Last.Run.Time"; } }

        public static string FOSSICKER_LAST_RUN_TIME
        { get { return UPDATE + "Fossicker.Last.Run.Time"; } }

        public static string UPDATE_DOWNLOAD_URL
        { get { return UPDATE + "Update.Download.Url"; } }

        /// <summary>
        /// Values under the UpdateManagement subkey.
        /// </summary>
        public static string TTA_UPDATE_MANAGEMENT_ENABLED
        { get { return UPDATE_MANAGEMENT + "Enabled"; } }

        public static string TTA_UPDATE_MANAGEMENT_RELEASE_URL
        { get { return UPDATE_MANAGEMENT + "ReleaseURL"; } }

        public static string TTA_UPDATE_MANAGEMENT_TELEMETRY_URL
        { get { return UPDATE_MANAGEMENT + "TelemetryURL"; } }

        public static string TTA_UPDATE_MANAGEMENT_TELEMETRY_TAP_URL
        { get { return UPDATE_MANAGEMENT + "TelemetryTapURL"; } }

        public static string TTA_UPDATE_MANAGEMENT_DEPLOYMENT_INFO_URL
        { get { return UPDATE_MANAGEMENT + "DeploymentInfoURL"; } }

        public static string TTA_UPDATE_MANAGEMENT_MSI_DOWNLOAD_FAILED_URL
        { get { return UPDATE_MANAGEMENT + "MsiDownloadFailedURL"; } }

        /// <summary>
        /// Reads the value MsiDownloadFailedURLFallback, which is separate from the
        /// MsiDownloadFailedURL value read by TTA_UPDATE_MANAGEMENT_MSI_DOWNLOAD_FAILED_URL.
        /// </summary>
        public static string TTA_UPDATE_MANAGEMENT_TELEMETRY_FAILED_URL
        { get { return UPDATE_MANAGEMENT + "MsiDownloadFailedURLFallback"; } }
        
        public static string TTA_UPDATE_MANAGEMENT_DOWNLOAD_LOCATION
        { get { return UPDATE_MANAGEMENT + "DownloadPath"; } }

        public static string TTA_UPDATE_MANAGEMENT_ID
        { get { return UPDATE_MANAGEMENT + "ID"; } }

        public static string TTA_UPDATE_MANAGEMENT_UPDATE_RELEASE_NAME
        { get { return UPDATE_MANAGEMENT + "UpdateReleaseName"; } }
        #endregion

        /// <summary>
        /// RMS members share the machine product key with the outer class but use other value
        /// names, so RMS.VERSION_NUMBER and VERSION_NUMBER read different values from the same key.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public static class RMS
        {
            /// <summary>
            /// Same string as LOCAL_MACHINE_TTA.
            /// </summary>
            public static string LOCAL_MACHINE_RMS { get { return LOCAL_MACHINE + TTA_ROOT; } }

            
            public static string AUTOUPDATE_XML_LOCATION
            { get { return LOCAL_MACHINE_RMS + "AutoUpdate.UpdateLocation"; } }

            public static string AUTOUPDATE_ALLOWED_XML_LOCATION
            { get { return LOCAL_MACHINE_RMS + "AutoUpdate.UpdateAllowedLocation"; } }

            /// <summary>
            /// Differs from the outer BOOTSTRAPPER_XML_LOCATION only in its value name.
            /// </summary>
            public static string BOOTSTRAPPER_XML_LOCATION
            { get { return LOCAL_MACHINE_RMS + "BootStrapper.UpdateLocation"; } }

            public static string VERSION_NUMBER
            { get { return LOCAL_MACHINE_RMS + "VersionNumber"; } }
        }

        /// <summary>
        /// For example, S-1-5-21-...-1001 gives HKEY_USERS\S-1-5-21-...-1001\Software\Mivolin\.
        /// </summary>
        public static string GetPathToTTARootForUser(string userSid)
        {
            return GetUserSpecificRoot(userSid) + TTA_ROOT;
        }

        /// <summary>
        /// Per-SID counterparts of MERCHANT_ID, TERMINAL_ID and TERMINAL_KEY: they use the same
        /// value names but go through HKEY_USERS, so a user other than the current one can be
        /// addressed.
        /// </summary>
        public static string GetPathToMidForUser(string userSid)
        {
            return GetUserSpecificRoot(userSid) + TTA_ROOT + "Pos.MerchantID";
        }

        public static string GetPathToTidForUser(string userSid)
        {
            return GetUserSpecificRoot(userSid) + TTA_ROOT + "Terminal.ID";
        }

        public static string GetPathToTerminalKeyForUser(string userSid)
        {
            return GetUserSpecificRoot(userSid) + TTA_ROOT + "Terminal.Key";
        }

        /// <summary>
        /// Windows CurrentVersion key; unlike USER_SIDS, it has no trailing backslash.
        /// </summary>
        public static string WINDOWS_CURRENT_VERSION
        { get { return LOCAL_MACHINE + @"SOFTWARE\Microsoft\Windows NT\CurrentVersion"; } }
    }
}
