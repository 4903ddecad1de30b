/*
 * Exposes the terminal adapter's settings as typed properties over a key/value store that
 * subclasses supply through five abstract read, write and subkey methods. Getters pass a default
 * for the store to use when a value is absent, and the server and gateway URL getters also append
 * a trailing slash. Besides those methods, the class uses the protected _registryEditor directly
 * to check keys and to mount and unmount user hives, so a subclass must set it first.
 * GetUserMidTidTerminalKeyForAllUsers walks every user profile. For each one it reads the mid, tid
 * and terminal key values, first from the user's already-mounted hive and otherwise from the
 * profile's hive file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Web.UI;
using System.Windows.Forms;
using Mivolin.Common.Exceptions;
using Mivolin.Common.IO;
using Mivolin.Common.Settings;
using Mivolin.Common.Utility;

namespace Mivolin.Integ.Domain.Utilities
{
    [ExcludeFromCodeCoverage]
    public abstract class RegistryConfigProviderBase
    {
        private string[] settingsFileLines = null;
        /// <summary>
        /// Only subclasses assign this field. The base reads through it for user-hive work, so it
        /// must be non-null before GetUserMidTidTerminalKeyForAllUsers runs.
        /// </summary>
        protected IRegistryEditor _registryEditor;

        /// <summary>
        /// The two-argument forms address a value by key alone, and the three-argument forms add a
        /// value name under that key. GetSubKeys lists the child key names that are used to
        /// enumerate user SIDs.
        /// </summary>
        protected abstract string GetConfigValue(string key, string defaultValue);
        protected abstract string GetConfigValue(string key, string valueName, string defaultValue);
        protected abstract void SetConfigValue(string key, string value);
        protected abstract void SetConfigValue(string key, string valueName, string value);
        protected abstract string[] GetSubKeys(string key);

        /// <summary>
        /// Virtual, so a subclass can replace where the base URL comes from. The getter falls back
        /// to IntegrationServers.PRODUCTION and returns a value ending in "/".
        /// </summary>
        public virtual string IntegrationServerBaseURL   // property
        {
            get { return ensureTrailingSlash(GetConfigValue(RegistryKeys.INTEGRATION_SERVER_URL, IntegrationServers.PRODUCTION)); }
            set { SetConfigValue(RegistryKeys.INTEGRATION_SERVER_URL, value); }
        }

        public string IntegrationServerTerminalsURL    //property
        {
            get { return string.Format("{0}terminals", this.IntegrationServerBaseURL); }
        }

        public string AfterpayGatewayBaseURL
        {
            get { return ensureTrailingSlash(GetConfigValue(RegistryKeys.AFTERPAY_GATEWAY_URL, AfterpayGatewayServers.PRODUCTION)); }
            set { this.SetConfigValue(RegistryKeys.AFTERPAY_GATEWAY_URL, value); }
        }

        public string AltPaymentServiceBaseURL
        {
            // Follows the same slash rule as the other URL getters, but with a literal fallback
            // instead of a constant.
            get { return ensureTrailingSlash(GetConfigValue(RegistryKeys.ALT_PAYMENT_SERVICE_GATEWAY_URL, "https://api.payments.example/payments/pay/v1")); }
            set { this.SetConfigValue(RegistryKeys.ALT_PAYMENT_SERVICE_GATEWAY_URL, value); }
        }

        public string TerminalKey //property
        {
            // Reads through the private one-argument GetConfigValue, so the store is asked with an
            // empty-string default.
            get { return GetConfigValue(RegistryKeys.TERMINAL_KEY); }
            set { SetConfigValue(RegistryKeys.TERMINAL_KEY, value); }
        }

        public string PosName        //property
        {
            get { return GetConfigValue(RegistryKeys.POS_NAME); }
            set { SetConfigValue(RegistryKeys.POS_NAME, value); }
        }

        public string PrinterType    //property
        {
            get { return GetConfigValue(RegistryKeys.PRINTER_TYPE); }
            set { SetConfigValue(RegistryKeys.PRINTER_TYPE, value); }
        }

        public string DefaultMerchantID    //property
        {
            get { return GetConfigValue(RegistryKeys.MERCHANT_ID); }
            set { SetConfigValue(RegistryKeys.MERCHANT_ID, value); }
        }

        public string DefaultTerminalID    //property
        {
            get { return GetConfigValue(RegistryKeys.TERMINAL_ID); }
            set { SetConfigValue(RegistryKeys.TERMINAL_ID, value); }
        }

        public string LogFileUploadUrl
        {
            get { return GetConfigValue(RegistryKeys.LOGGING_FILE_UPLOAD_URL); }
            set { SetConfigValue(RegistryKeys.LOGGING_FILE_UPLOAD_URL, value); }
        }

        public string LastTransactionID
        {
            // Every last-transaction value is a named value under the single
            // LAST_TRANSACTION_DETAIL key, and each defaults to an empty string.
            get { return GetConfigValue(RegistryKeys.LAST_TRANSACTION_DETAIL, RegistryKeys.LAST_TRANSACTION_ID, string.Empty); }
            // A null or empty assignment is ignored, so the previously stored ID stays in place
            // rather than being cleared.
            set { if (!string.IsNullOrEmpty(value)) SetConfigValue(RegistryKeys.LAST_TRANSACTION_DETAIL, RegistryKeys.LAST_TRANSACTION_ID, value); }
        }

        public string LastTransactionAmount
        {
            get { return GetConfigValue(RegistryKeys.LAST_TRANSACTION_DETAIL, RegistryKeys.LAST_TRANSACTION_AMOUNT, string.Empty); }
            set { if (!string.IsNullOrEmpty(value)) SetConfigValue(RegistryKeys.LAST_TRANSACTION_DETAIL, RegistryKeys.LAST_TRANSACTION_AMOUNT, value); }
        }

        public string LastTransactionType
        {
            get { return GetConfigValue(RegistryKeys.LAST_TRANSACTION_DETAIL, RegistryKeys.LAST_TRANSACTION_TYPE, string.Empty); }
            set { if (!string.IsNullOrEmpty(value)) SetConfigValue(RegistryKeys.LAST_TRANSACTION_DETAIL, RegistryKeys.LAST_TRANSACTION_TYPE, value); }
        }

        public string LastTransactionCashoutAmount
        {
            get { return GetConfigValue(RegistryKeys.LAST_TRANSACTION_DETAIL, RegistryKeys.LAST_TRANSACTION_CASHOUT_AMOUNT, string.Empty); }
            set { if (!string.IsNullOrEmpty(value)) SetConfigValue(RegistryKeys.LAST_TRANSACTION_DETAIL, RegistryKeys.LAST_TRANSACTION_CASHOUT_AMOUNT, value); }
        }

        public string LastTransactionError
        {
            get { return GetConfigValue(RegistryKeys.LAST_TRANSACTION_DETAIL, RegistryKeys.LAST_TRANSACTION_ERROR, string.Empty); }
            // Unlike the other last-transaction setters, this one also writes null or empty
            // values, so an earlier error can be cleared.
            set { SetConfigValue(RegistryKeys.LAST_TRANSACTION_DETAIL, RegistryKeys.LAST_TRANSACTION_ERROR, value); }
        }

        public int MilliSecondsBetweenRetries
        {
            // Constant in code and never read from the store, unlike the surrounding properties.
            get { return 2500; }
        }

        public int MilliSecondsToPauseOnError
        {
            get { return 3000; }
        }

        public string FileWatcherDirectory
        {
            get
            {
                string systemDrive = Environment.GetEnvironmentVariable("SystemDrive");
                // The default is built from the SystemDrive environment variable. For example,
                // "C:" gives "C:\Mivolin\FileWatcher". The empty value name reads the key's
                // default value.
                return GetConfigValue(RegistryKeys.FileWatcher.FOLDER_PATH, "", systemDrive + Dir.Sep + "Mivolin" + Dir.Sep + "FileWatcher");
            }
            set { SetConfigValue(RegistryKeys.FileWatcher.FOLDER_PATH, value); }
        }

        public virtual string InstallDirectory
        {
            get
            {
                // Virtual, so a subclass can supply the path. FileWatcherFilePath builds directly
                // on this value.
                return GetConfigValue(RegistryKeys.LOCAL_MACHINE_TTA, "InstallDir", string.Empty);
            }
        }

        public string FileWatcherFilePath
        {
            // The install directory is concatenated with no separator, so it is expected to end
            // with one. An empty install directory gives the relative path
            // "FileWatcher\Mivolin.Terminal.Adapter.FileWatcher.exe".
            get { return string.Format("{0}FileWatcher{1}{2}", InstallDirectory, Dir.Sep, FileNames.FILE_WATCHER); }
        }

        public bool FileWatcherInterfaceEnabled
        {
            get
            {
                try
                {
                    // Enabled means the named value holds any non-empty string. A missing value,
                    // an empty value or any exception while reading all give false.
                    return !string.IsNullOrEmpty(GetConfigValue(RegistryKeys.FileWatcher.ENABLED, "Mivolin Terminal Adapter - FileWatcher Interface", string.Empty));
                }
                catch (Exception)
                {
                    return false;
                }

            }
            set
            {
                // Enabling stores the full executable path from FileWatcherFilePath. Disabling
                // writes an empty string instead of deleting the value, and the getter reads that
                // as disabled.
                if (value)
                    SetConfigValue(RegistryKeys.FileWatcher.ENABLED, "Mivolin Terminal Adapter - FileWatcher Interface", FileWatcherFilePath);
                else
                    SetConfigValue(RegistryKeys.FileWatcher.ENABLED, "Mivolin Terminal Adapter - FileWatcher Interface", string.Empty);
            }
        }

        public bool TtaUpdateManagementEnabled
        {
            // Convert.ToBoolean accepts "True" or "False" in any case, and any other stored text
            // throws FormatException. The "False" default leaves the feature off when nothing is
            // stored.
            get { return Convert.ToBoolean(GetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_ENABLED, "False")); }
            // bool.ToString writes "True" or "False", which the getter parses back.
            set { SetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_ENABLED, value.ToString()); }
        }

        public string TtaUpdateManagementTelemetryUrl
        {
            get { return GetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_TELEMETRY_URL); }
            set { SetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_TELEMETRY_URL, value); }
        }

        public string TtaUpdateManagementReleaseUrl
        {
            get { return GetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_RELEASE_URL); }
            set { SetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_RELEASE_URL, value); }
        }

        public string TtaUpdateManagementTelemetryTapUrl
        {
            get { return GetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_TELEMETRY_TAP_URL); }
            set { SetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_TELEMETRY_TAP_URL, value); }
        }

        public string TtaUpdateManagementDeploymentInfoUrl
        {
            get { return GetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_DEPLOYMENT_INFO_URL); }
            set { SetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_DEPLOYMENT_INFO_URL, value); }
        }

        public string TtaUpdateManagementMsiDownloadFailedUrl
        {
            get { return GetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_MSI_DOWNLOAD_FAILED_URL); }
            set { SetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_MSI_DOWNLOAD_FAILED_URL, value); }
        }

        public string TtaUpdateManagementOnPremFailureEndpoint
        {
            get { return GetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_TELEMETRY_FAILED_URL); }
            set { SetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_TELEMETRY_FAILED_URL, value); }
        }

        public string TtaUpdateManagementDownloadLocation
        {
            get { return GetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_DOWNLOAD_LOCATION); }
            set { SetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_DOWNLOAD_LOCATION, value); }
        }

        public virtual string TtaInstanceId
        {
            get { return GetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_ID); }
            set { SetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_ID, value); }
        }

        public string UpdateReleaseName
        {
            get { return GetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_UPDATE_RELEASE_NAME); }
            set { SetConfigValue(RegistryKeys.TTA_UPDATE_MANAGEMENT_UPDATE_RELEASE_NAME, value); }
        }

        public virtual Dictionary<string, Triplet> GetUserMidTidTerminalKeyForAllUsers()
        {
            // Keyed by the last segment of the profile folder path. Each Triplet holds mid as
            // First, tid as Second and terminal key as Third.
            var result = new Dictionary<string, Triplet>();

            // Each subkey under USER_SIDS is a SID, and its "ProfileImagePath" value gives that
            // user's profile folder.
            var sids = GetSubKeys(RegistryKeys.USER_SIDS);
            for (int i = 0; i < sids.Length; ++i)
            {
                var currentSid = sids[i];
                var path = _registryEditor.GetRegistryValue(String.Concat(RegistryKeys.USER_SIDS, @"\", currentSid), "ProfileImagePath");
                var username = getUsername(path);
                // Tries the SID's hive as already mounted first. The hive file on disk is read
                // only when that attempt adds nothing.
                if (!TryAddMidTidKeyForUserHive(currentSid, result, username))
                {
                    var hivePath = Path.Combine(path, "NTUSER.DAT");
                    if (File.Exists(hivePath))
                    {
                        // The hive is mounted under the fixed name "MivolinUpdater", so only one
                        // hive can be mounted at a time. It is unloaded right after the read,
                        // whatever that read returns.
                        if (_registryEditor.LoadUserHiveFromFile(hivePath, "MivolinUpdater"))
                        {
                            // The result is ignored here, so a user whose file hive lacks any of
                            // the three values is simply left out.
                            TryAddMidTidKeyForUserHive("MivolinUpdater", result, username);
                            _registryEditor.UnloadUserHiveFromFile("MivolinUpdater");
                        }
                    }
                }
            }
            return result;
        }

        private string getUsername(string userDirectoryPath)
        {
            // Returns the last backslash-separated segment: "C:\Users\Public" gives "Public", and
            // a path ending in "\" gives an empty string. The path must be non-null.
            var parts = userDirectoryPath.Split('\\');
            return parts[parts.Length - 1];
        }

        private bool TryAddMidTidKeyForUserHive(string userSid, Dictionary<string, Triplet> result, string username)
        {
            try
            {
                // The three values are read only if the user-specific root exists under the given
                // SID or mount name.
                if (_registryEditor.KeyExists(RegistryKeys.GetUserSpecificRoot(userSid)))
                {
                    var mid = this.GetConfigValue(RegistryKeys.GetPathToMidForUser(userSid));
                    var tid = this.GetConfigValue(RegistryKeys.GetPathToTidForUser(userSid));
                    var terminalKey = this.GetConfigValue(RegistryKeys.GetPathToTerminalKeyForUser(userSid));
                    // All three values must be non-empty. A partial set adds nothing and returns
                    // false.
                    if (!String.IsNullOrEmpty(mid) && !String.IsNullOrEmpty(tid) && !String.IsNullOrEmpty(terminalKey))
                    {
                        // Dictionary.Add throws when the username is already present, and the
                        // catch turns that into false. The caller then tries the file hive, which
                        // fails the same way, so the first entry for a name is kept.
                        result.Add(username, new Triplet { First = mid, Second = tid, Third = terminalKey });
                        return true;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        
        private string GetConfigValue(string key)
        {
            // Supplies the empty-string default shared by the single-argument property getters.
            return GetConfigValue(key, string.Empty);
        }

        private string ensureTrailingSlash(string url)
        {
            return url.EndsWith("/") ? url : url + "/";
        }
    }
}
