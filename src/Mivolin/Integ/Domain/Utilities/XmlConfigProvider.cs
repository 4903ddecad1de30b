/*
 * Loads an XML configuration file kept under the common application data folder into in-memory
 * maps, serves typed settings from them, and writes changes back to the file.
 * ReadConfigXmlIntoMapIfNecessary parses the file again only when nothing has been loaded yet or
 * the file was written after the last sync, and it rebuilds sharedMidTids, integrationKeys,
 * posAssemblies and configValues. Getters go through GetConfigValue or the map properties. Setters
 * go through UpdateConfigValueAndWriteConfigXmlToDisk or persistFileToDisk, which either edits the
 * existing file in place or rewrites it from memory, depending on updateFileEnabled. Pairing data
 * is stored as child elements of pairing, or in RemoteDeviceBased mode as attributes of a
 * remotedevice element chosen by computer name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web.UI;
using System.Xml;
using Mivolin.Common.Utility.CompactFramework.Hacks;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;

namespace Mivolin.Integ.Domain.Utilities
{
    /// <summary>
    /// Most getters first re-sync from disk if the file changed since the last sync, and setters
    /// write the file only when the value really differs from the stored one.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design",
        "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public class XmlConfigProvider
    {
        /// <summary>
        /// SetFileAccessRules grants this SID full control of a config file created by this class.
        /// </summary>
        private static readonly string EVERYONE_GROUP_SID = "S-1-1-0";

        /// <summary>
        /// Default pairing mode, returned when the file has no pairing/mode element.
        /// </summary>
        public const string UserBased = "UserBased";
        public const string MachineBased = "MachineBased";
        /// <summary>
        /// When pairing/mode holds exactly this text, key, mid, tid, posname and printertype are
        /// read from and written to remotedevice attributes, and lookup keys gain a device suffix.
        /// </summary>
        public const string RemoteDeviceBased = "RemoteDeviceBased";

        /// <summary>
        /// Both constructors keep their file in this folder; a custom file name is combined with
        /// it.
        /// </summary>
        private static readonly string DEFAULT_FOLDER_PATH = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Mivolin");
        /// <summary>
        /// Used when no custom file name is given, and as the seed copied into a custom file that
        /// does not exist yet.
        /// </summary>
        private static readonly string DEFAULT_CONFIG_FILE_PATH = Path.Combine(DEFAULT_FOLDER_PATH, "config.xml");


        /// <summary>
        /// ExecuteWithRetry throws only once the retry counter reaches this value, so an action
        /// gets four attempts in total, with pauses of 500, 1000 and 1500 ms between them.
        /// </summary>
        private const int RetryLimit = 3;

        /// <summary>
        /// Settings kept in elements of their own name under the root.
        /// </summary>
        private static readonly string[] NamedConfigElements =
        {
            "TtaUpdateManagementEnabled", "TtaUpdateManagementTelemetryUrl", "TtaUpdateManagementReleaseUrl",
            "TtaUpdateManagementTelemetryTapUrl", "TtaUpdateManagementDeploymentInfoUrl", "TtaUpdateManagementMsiDownloadFailedUrl",
            "TtaUpdateManagementOnPremFailureEndpoint", "TtaUpdateManagementDownloadLocation", "UpdateReleaseName",
            "LogFileUploadUrl", "FileWatcherDirectory", "FileWatcherInterfaceEnabled", "LastTransactionAmount",
            "LastTransactionType", "LastTransactionCashoutAmount", "LastTransactionError"
        };

        /// <summary>
        /// No read or write path touches this field, so its value lives only as long as this
        /// instance.
        /// </summary>
        public string
            LastTransactionID; //never write these to the file


        //Complex Config Items
        private Dictionary<string, string> sharedMidTids = null;
        /// <summary>
        /// Keyed the same way as sharedMidTids and filled from the optional integrationkey
        /// attribute of each sharedmidtid node.
        /// </summary>
        private Dictionary<string, string> integrationKeys = null;
        /// <summary>
        /// Filled from //posassemblies/posassembly in document order; the PosAssemblies getter
        /// hands out this same list.
        /// </summary>
        private List<string> posAssemblies = null;


        //Simpler Config Items
        private Dictionary<string, string> configValues = null;


        /// <summary>
        /// MinValue means nothing has been loaded yet, which forces the first read regardless of
        /// the file time.
        /// </summary>
        private DateTime _lastSyncTime = DateTime.MinValue;

        /// <summary>
        /// Stays null for the parameterless constructor, and ConfigPath then falls back to the
        /// default file.
        /// </summary>
        private readonly string configPath = null;
        /// <summary>
        /// true makes persistFileToDisk edit the existing document and keep elements this class
        /// does not know; false rebuilds the file from memory alone.
        /// </summary>
        private readonly bool updateFileEnabled = false;

        /// <summary>
        /// Reads the default file. If it is missing, the document is null and all maps start empty.
        /// </summary>
        public XmlConfigProvider()
        {
            ReadConfigXmlIntoMapIfNecessary();
        }

        /// <summary>
        /// If the custom file is missing but the default file exists, it is seeded from the default
        /// file. If neither exists, nothing is read here, and the first getter reads through
        /// ConfigPath and ends up with empty maps.
        /// </summary>
        public XmlConfigProvider(string fileName, bool shouldUpdateWhenPossible)
        {
            configPath = Path.Combine(DEFAULT_FOLDER_PATH, fileName);
            updateFileEnabled = shouldUpdateWhenPossible;
            if (File.Exists(configPath))
            {
                // This sets the sync time, so later getters reread the file only after it is
                // written again.
                ReadConfigXmlIntoMapIfNecessary(configPath);
            }
            else if (File.Exists(DEFAULT_CONFIG_FILE_PATH))
            {
                loadFromDefault();
            }
        }

        /// <summary>
        /// The read must come first because WriteConfigXmlToDisk serializes the in-memory maps; the
        /// write goes to ConfigPath, which is the custom file here. The write does not update the
        /// sync time, so the next getter can reread the newly written file.
        /// </summary>
        private void loadFromDefault()
        {
            ReadConfigXmlIntoMapIfNecessary(DEFAULT_CONFIG_FILE_PATH);
            WriteConfigXmlToDisk();
            SetFileAccessRules(configPath);
        }

        /// <summary>
        /// A missing file reports a 1601 write time through File.GetLastWriteTime, so once anything
        /// has been loaded a missing file never triggers a reload.
        /// </summary>
        private bool shouldReloadConfig()
        {
            return (_lastSyncTime == DateTime.MinValue || _lastSyncTime < LastWriteTime);
        }

        /// <summary>
        /// Adds one allow rule and leaves the existing rules in place. Any failure is rethrown to
        /// the caller, so a constructor that seeds from the default file fails if the rule cannot
        /// be set.
        /// </summary>
        private static void SetFileAccessRules(string filePath)
        {
            try
            {
                FileSecurity fileSecurity = File.GetAccessControl(filePath);

                fileSecurity.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(EVERYONE_GROUP_SID),
                    FileSystemRights.FullControl,
                    AccessControlType.Allow));

                File.SetAccessControl(filePath, fileSecurity);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Set after each load and after each persist, in local time.
        /// </summary>
        public DateTime LastSyncTime { get { return _lastSyncTime; } }

        /// <summary>
        /// Local time, so it is comparable with the DateTime.Now value stored by updateSyncTime.
        /// </summary>
        public DateTime LastWriteTime { get { return File.GetLastWriteTime(ConfigPath); } }

        /// <summary>
        /// Points at the custom file when a file name was given, even if that file does not exist
        /// yet.
        /// </summary>
        protected string ConfigPath  {
            get
            {
                return (configPath == null ? DEFAULT_CONFIG_FILE_PATH : configPath);
            }
        }


        /// <summary>
        /// The value comes from the visible attribute of pairing/mode and defaults to "True".
        /// bool.Parse accepts "true" or "false" in any letter case; any other text throws
        /// FormatException here, since this getter catches nothing.
        /// </summary>
        public bool IsParingModeVisible
        {
            get { return bool.Parse(GetConfigValue("isPairingModeVisible", true.ToString())); }
        }

        /// <summary>
        /// Changing the mode also changes GetLookupKey, so later per-user lookups in SharedMidTid
        /// and TerminalKey use different keys.
        /// </summary>
        public string PairingMode
        {
            get { return GetConfigValue("pairingMode", UserBased); }
            set { UpdateConfigValueAndWriteConfigXmlToDisk("pairingMode", value); }
        }


        /// <summary>
        /// The getter reads the pairing key, from pairing/key or from the remotedevice
        /// integrationkey attribute. The setter stores the value both as the current user's
        /// integration key and as the pairing key. For a new key this can persist twice: once for
        /// the map change and once more because the pairing key also differs.
        /// </summary>
        public virtual string TerminalKey
        {
            get { return GetConfigValue("pairingKey", String.Empty); }
            set
            {
                var lookupKey = GetLookupKey();
                // The comparison has to be made before the assignment below, because afterwards
                // the stored value always equals value.
                bool persist = !IntegrationKeys.ContainsKey(lookupKey) || IntegrationKeys[lookupKey] != value;
                IntegrationKeys[GetLookupKey()] = value;
                if (persist)
                {
                    persistFileToDisk();
                }

                /* Also update the pairing key only in the config file */
                UpdateConfigValueAndWriteConfigXmlToDisk("pairingKey", value);
            }
        }


        public string DefaultMerchantID
        {
            // In RemoteDeviceBased mode this comes from the mid attribute of the remotedevice
            // element that matches the device name.
            get { return GetConfigValue("mid", String.Empty); }
            set { UpdateConfigValueAndWriteConfigXmlToDisk("mid", value); }
        }


        public string DefaultTerminalID
        {
            get { return GetConfigValue("tid", String.Empty); }
            set { UpdateConfigValueAndWriteConfigXmlToDisk("tid", value); }
        }


        public string PosName
        {
            // In RemoteDeviceBased mode this is read from the computername attribute, so it equals
            // the matched device name.
            get { return GetConfigValue("posname", String.Empty); }
            set { UpdateConfigValueAndWriteConfigXmlToDisk("posname", value); }
        }


        public string PrinterType
        {
            get { return GetConfigValue("printertype", String.Empty); }
            set { UpdateConfigValueAndWriteConfigXmlToDisk("printertype", value); }
        }


        /// <summary>
        /// Missing or unreadable text gives false. The setter stores lower-case "true" or "false",
        /// which bool.Parse reads back.
        /// </summary>
        public bool AfterpayEnabled
        {
            get
            {
                try
                {
                    return bool.Parse(GetConfigValue("afterpayenabled", "false"));
                }
                catch (FormatException)
                {
                    return false;
                }
            }
            set { UpdateConfigValueAndWriteConfigXmlToDisk("afterpayenabled", value.ToString().ToLower()); }
        }

        /// <summary>
        /// Returns -1 when the setting is missing, and when the stored text is not an integer (an
        /// empty string included), since that raises FormatException.
        /// </summary>
        public Int64 AfterpayEnabledRetryTime
        {
            get
            {
                try
                {
                    return Int64.Parse(GetConfigValue("afterpayenabledretrytime", "-1"));
                }
                catch (FormatException)
                {
                    return -1;
                }
            }
            set { UpdateConfigValueAndWriteConfigXmlToDisk("afterpayenabledretrytime", value.ToString()); }
        }

        /// <summary>
        /// Holds the current user's entry, keyed by GetLookupKey.
        /// GetAllMidTidTerminalKeyForAllUsers reads such entries as "mid,tid".
        /// </summary>
        public string SharedMidTid
        {
            get
            {
                ReadConfigXmlIntoMapIfNecessary();
                return SharedMidTids.ContainsKey(GetLookupKey()) ? SharedMidTids[GetLookupKey()] : String.Empty;
            }
            set
            {
                var lookupKey = GetLookupKey();
                // The SharedMidTids getter re-syncs before this comparison, so an unchanged value
                // causes no write.
                if (SharedMidTids.ContainsKey(lookupKey) && SharedMidTids[lookupKey] == value)
                {
                    return;
                }
                ReadConfigXmlIntoMapIfNecessary();
                SharedMidTids[GetLookupKey()] = value;
                persistFileToDisk();
            }
        }

        /// <summary>
        /// Returns the live dictionary. Changes made directly to it reach the file only on the next
        /// call that persists, and a reload replaces it with a new instance.
        /// </summary>
        public virtual Dictionary<string, string> SharedMidTids
        {
            get
            {
                ReadConfigXmlIntoMapIfNecessary();
                return sharedMidTids;
            }
        }

        /// <summary>
        /// Adds only when the user has no entry yet; an existing midtid for that user is not
        /// overwritten.
        /// </summary>
        public virtual void AddMidTidForUser(string user, string midTid)
        {
            ReadConfigXmlIntoMapIfNecessary();
            if (!SharedMidTids.ContainsKey(GetLookupKey(user)))
            {
                SharedMidTids.Add(GetLookupKey(user), midTid);
                persistFileToDisk();
            }
        }

        /// <summary>
        /// The getter returns the live list. The setter ignores a list with the same items in any
        /// order, so ["a","b"] after ["b","a"] causes no write.
        /// </summary>
        public List<string> PosAssemblies
        {
            get
            {
                ReadConfigXmlIntoMapIfNecessary();
                return posAssemblies;
            }
            set
            {
                if (CheckListContentEquality(posAssemblies, value))
                {
                    return;
                }

                ReadConfigXmlIntoMapIfNecessary();
                posAssemblies = value;
                persistFileToDisk();
            }
        }

        /// <summary>
        /// Duplicates are skipped by an ordinal, case-sensitive Contains; the add goes into the
        /// live list before it is persisted.
        /// </summary>
        public virtual void AddPosAssembly(string posAssembly)
        {
            ReadConfigXmlIntoMapIfNecessary();
            if (!PosAssemblies.Contains(posAssembly))
            {
                PosAssemblies.Add(posAssembly);
                persistFileToDisk();
            }
        }

        public virtual Dictionary<string, string> IntegrationKeys
        {
            get
            {
                ReadConfigXmlIntoMapIfNecessary();
                return integrationKeys;
            }
        }

        /// <summary>
        /// Unlike AddMidTidForUser, this overwrites an existing key for the user, and it writes
        /// only when the stored key differs.
        /// </summary>
        public virtual void AddIntegrationKeyForUser(string user, string key)
        {
            string storedValue;

            if (IntegrationKeys.TryGetValue(GetLookupKey(user), out storedValue) && storedValue == key)
            {
                return;
            }
            ReadConfigXmlIntoMapIfNecessary();
            IntegrationKeys[GetLookupKey(user)] = key;
            persistFileToDisk();
        }

        /// <summary>
        /// Falls back to 86400 seconds, which is 60 * 60 * 24 (one day), both when the setting is
        /// missing and when it cannot be parsed.
        /// </summary>
        public Int64 TelemetryFrequencyInSeconds
        {
            get
            {
                try
                {
                    return Int64.Parse(GetConfigValue("telemetryfrequencyinseconds", "86400"));
                }
                catch (FormatException)
                {
                    return 60 * 60 * 24; //default
                }
            }
        }

        /// <summary>
        /// A missing or unreadable value gives 0.
        /// </summary>
        public Int64 TelemetryLastSendTimeInSeconds
        {
            get
            {
                try
                {
                    return Int64.Parse(GetConfigValue("telemetrylastsendtimeinseconds", "0"));
                }
                catch (FormatException)
                {
                    return 0; //default
                }
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("telemetrylastsendtimeinseconds", value.ToString());
            }
        }

        public virtual string TtaInstanceId
        {
            get
            {
                return GetConfigValue("ttainstanceid", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("ttainstanceid", value);
            }
        }

        /// <summary>
        /// Read from the migrated attribute of sharedmidtids, and written back by both writers as
        /// bool.ToString(), which is "True" or "False". Malformed text throws FormatException.
        /// </summary>
        public virtual bool SharedMidTidMigrated
        {
            get { return bool.Parse(GetConfigValue("sharedmidtidmigrated", "False")); }
            set { UpdateConfigValueAndWriteConfigXmlToDisk("sharedmidtidmigrated", value.ToString()); }
        }

        /// <summary>
        /// This setting and the string settings below it are entries of NamedConfigElements. Each
        /// is read from the first element of that name anywhere in the document and written as a
        /// child of the root.
        /// </summary>
        public string TtaUpdateManagementOnPremFailureEndpoint
        {
            get
            {
                return GetConfigValue("TtaUpdateManagementOnPremFailureEndpoint", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("TtaUpdateManagementOnPremFailureEndpoint", value);
            }
        }

        public string TtaUpdateManagementDownloadLocation
        {
            get
            {
                return GetConfigValue("TtaUpdateManagementDownloadLocation", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("TtaUpdateManagementDownloadLocation", value);
            }
        }

        public string TtaUpdateManagementTelemetryUrl
        {
            get
            {
                return GetConfigValue("TtaUpdateManagementTelemetryUrl", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("TtaUpdateManagementTelemetryUrl", value);
            }
        }

        public string TtaUpdateManagementReleaseUrl
        {
            get
            {
                return GetConfigValue("TtaUpdateManagementReleaseUrl", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("TtaUpdateManagementReleaseUrl", value);
            }
        }

        public string TtaUpdateManagementTelemetryTapUrl
        {
            get
            {
                return GetConfigValue("TtaUpdateManagementTelemetryTapUrl", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("TtaUpdateManagementTelemetryTapUrl", value);
            }
        }

        public string TtaUpdateManagementDeploymentInfoUrl
        {
            get
            {
                return GetConfigValue("TtaUpdateManagementDeploymentInfoUrl", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("TtaUpdateManagementDeploymentInfoUrl", value);
            }
        }

        public string TtaUpdateManagementMsiDownloadFailedUrl
        {
            get
            {
                return GetConfigValue("TtaUpdateManagementMsiDownloadFailedUrl", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("TtaUpdateManagementMsiDownloadFailedUrl", value);
            }
        }

        /// <summary>
        /// Stored in lower case like AfterpayEnabled; text that bool.Parse rejects reads as false.
        /// </summary>
        public bool TtaUpdateManagementEnabled
        {
            get
            {
                try
                {
                    return bool.Parse(GetConfigValue("TtaUpdateManagementEnabled", "false"));
                }
                catch (FormatException)
                {
                    return false;
                }
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("TtaUpdateManagementEnabled", value.ToString().ToLower());
            }
        }


        public string UpdateReleaseName
        {
            get
            {
                return GetConfigValue("UpdateReleaseName", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("UpdateReleaseName", value);
            }
        }

        public string LogFileUploadUrl
        {
            get
            {
                return GetConfigValue("LogFileUploadUrl", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("LogFileUploadUrl", value);
            }
        }

        public string FileWatcherDirectory
        {
            get
            {
                return GetConfigValue("FileWatcherDirectory", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("FileWatcherDirectory", value);
            }
        }

        public bool FileWatcherInterfaceEnabled
        {
            get
            {
                try
                {
                    return bool.Parse(GetConfigValue("FileWatcherInterfaceEnabled", "false"));
                }
                catch (FormatException)
                {
                    return false;
                }
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("FileWatcherInterfaceEnabled", value.ToString().ToLower());
            }
        }

        /// <summary>
        /// Unlike LastTransactionID, this and the following LastTransaction settings are saved to
        /// the file through NamedConfigElements.
        /// </summary>
        public string LastTransactionAmount
        {
            get
            {
                return GetConfigValue("LastTransactionAmount", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("LastTransactionAmount", value);
            }
        }

        public string LastTransactionType
        {
            get
            {
                return GetConfigValue("LastTransactionType", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("LastTransactionType", value);
            }
        }
        public string LastTransactionCashoutAmount
        {
            get
            {
                return GetConfigValue("LastTransactionCashoutAmount", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("LastTransactionCashoutAmount", value);
            }
        }

        public string LastTransactionError
        {
            get
            {
                return GetConfigValue("LastTransactionError", string.Empty);
            }
            set
            {
                UpdateConfigValueAndWriteConfigXmlToDisk("LastTransactionError", value);
            }
        }

        public virtual IList<Triplet> GetAllMidTidTerminalKeyForAllUsers()
        {
           // this method returns a IList of Triplet 
           // where each Triplet consist mid , tid and terminalkey
           // for all users from the config.xml file.
            ReadConfigXmlIntoMapIfNecessary();
             var result = new List<Triplet>();

            // Entries whose midtid has no comma are skipped, and anything after a second comma is
            // ignored. For example, "123,456,9" gives ("123", "456", key). A user without an
            // integration key gets an empty third value.
            foreach (var keyValuePair  in SharedMidTids)
            {
               var lookupKey = keyValuePair.Key;
               var midTid = keyValuePair.Value;
               var midTidSplit = midTid.Split(new[] { ',' });
               var terminalKey = IntegrationKeys.ContainsKey(lookupKey) ? IntegrationKeys[lookupKey] : String.Empty;
               if (midTidSplit.Length > 1)
               {
                    result.Add(new Triplet(midTidSplit[0], midTidSplit[1], terminalKey));
               }  
            }
            return result;
        }

        /// <summary>
        /// Re-syncs first, so the result reflects the file's latest contents; a key absent from the
        /// file returns defaultValue, not an empty string.
        /// </summary>
        private string GetConfigValue(string key, string defaultValue)
        {
            ReadConfigXmlIntoMapIfNecessary();

            string storedValue;
            return configValues.TryGetValue(key, out storedValue) ? storedValue : defaultValue;
        }

        private void ReadConfigXmlIntoMapIfNecessary()
        {
            // Reads ConfigPath, which is the custom file whenever a file name was given, even if
            // that file does not exist.
            ReadConfigXmlIntoMapIfNecessary(ConfigPath);
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void ReadConfigXmlIntoMapIfNecessary(string filePath)
        {
            if (!shouldReloadConfig())
            {
                return;
            }

            // null when the file is missing or still malformed after the retries; in that case the
            // maps below stay empty.
            XmlDocument xmlDocument = GetConfigXmlDocument(filePath);

            // The collections are replaced rather than cleared, so references handed out earlier
            // by SharedMidTids, IntegrationKeys or PosAssemblies no longer track state after a
            // reload.
            sharedMidTids = new Dictionary<string, string>();
            integrationKeys = new Dictionary<string, string>();
            posAssemblies = new List<string>();

            // Built fully before being assigned to configValues at the end, so the old values stay
            // in place until parsing finishes.
            Dictionary<string, string> configMap = new Dictionary<string, string>();
            if (null != xmlDocument)
            {
                XmlNode sharedmidtids = xmlDocument.SelectSingleNode("//sharedmidtids");

                if (sharedmidtids != null && sharedmidtids.Attributes != null && sharedmidtids.Attributes["migrated"] != null)
                {
                    configMap.Add("sharedmidtidmigrated", sharedmidtids.Attributes["migrated"].Value);
                }

                XmlNodeList sharedmidtidlist = xmlDocument.SelectNodes("//sharedmidtids/*");
                if (sharedmidtidlist != null)
                    foreach (XmlNode node in sharedmidtidlist)
                    {
                        // Each child of sharedmidtids needs username and midtid attributes;
                        // otherwise this throws NullReferenceException. A repeated username makes
                        // Add throw ArgumentException.
                        var user = node.Attributes["username"].Value;
                        sharedMidTids.Add(user, node.Attributes["midtid"].Value);
                        if (node.Attributes["integrationkey"] != null)
                        {
                            integrationKeys.Add(user, node.Attributes["integrationkey"].Value);
                        }
                    }


                //Mostly simple strings with hard-coded paths.
                var pairingModeNode = xmlDocument.SelectSingleNode("//pairing/mode");
                if (pairingModeNode != null)
                {
                    configMap.Add("pairingMode", pairingModeNode.InnerText);
                }

                var isPairingModeVisibleNode = xmlDocument.SelectSingleNode("//pairing/mode/@visible");
                var isPairingModeVisibleString = isPairingModeVisibleNode == null ? null : isPairingModeVisibleNode.InnerText;
                if (!string.IsNullOrEmpty(isPairingModeVisibleString))
                {
                    configMap.Add("isPairingModeVisible", isPairingModeVisibleString);
                }

                // A case-sensitive match against the constant; any other mode text uses the
                // pairing child elements.
                bool isRemote = (pairingModeNode != null && pairingModeNode.InnerText == RemoteDeviceBased);

                // If no remote device name is available, the local computer name is used, so the
                // lookup below can still match a remotedevice entry.
                string remoteName = Env.GetRemoteDeviceName();
                if (string.IsNullOrEmpty(remoteName))
                {
                    remoteName = SystemInformation.ComputerName;
                }

                // For a name "POS2" this gives //remotedevice[@computername='POS2'], which selects
                // the first matching element anywhere in the document.
                var remoteDeviceXpath = "//remotedevice[@computername=" + ToXPathLiteral(remoteName) + "]";

                // The same map key is filled from either layout, so getters do not need to know
                // the pairing mode.
                var keyNode = xmlDocument.SelectSingleNode(isRemote ? (remoteDeviceXpath + "/@integrationkey") : "//pairing/key");
                if (keyNode != null)
                {
                    configMap.Add("pairingKey", keyNode.InnerText);
                }

                var midNode = xmlDocument.SelectSingleNode(isRemote ? (remoteDeviceXpath + "/@mid") : "//pairing/mid");
                if (midNode != null)
                {
                    configMap.Add("mid", midNode.InnerText);
                }

                var tidNode = xmlDocument.SelectSingleNode(isRemote ? (remoteDeviceXpath + "/@tid") : "//pairing/tid");
                if (tidNode != null)
                {
                    configMap.Add("tid", tidNode.InnerText);
                }

                var posNameNode = xmlDocument.SelectSingleNode(isRemote ? (remoteDeviceXpath + "/@computername") : "//pairing/posname");
                if (posNameNode != null)
                {
                    configMap.Add("posname", posNameNode.InnerText);
                }

                var printerTypeNode = xmlDocument.SelectSingleNode(isRemote ? (remoteDeviceXpath + "/@printertype") : "//pairing/printertype");
                if (printerTypeNode != null)
                {
                    configMap.Add("printertype", printerTypeNode.InnerText);
                }

                // An element path, so every node returned can be cast to XmlElement.
                var posAssembliesList = xmlDocument.SelectNodes("//posassemblies/posassembly");
                if (posAssembliesList != null)
                    foreach (XmlElement posAssemblyElement in posAssembliesList)
                    {
                        posAssemblies.Add(posAssemblyElement.InnerText);
                    }

                var ttaInstanceIdNode = xmlDocument.SelectSingleNode("//ttainstanceid");
                if (ttaInstanceIdNode != null)
                {
                    configMap.Add("ttainstanceid", ttaInstanceIdNode.InnerText);
                }

                var afterpayenabled = xmlDocument.SelectSingleNode("//afterpayenabled");
                if (afterpayenabled != null)
                {
                    configMap.Add("afterpayenabled", afterpayenabled.InnerText);
                }

                var afterpayenabledretrytime = xmlDocument.SelectSingleNode("//afterpayenabledretrytime");
                if (afterpayenabledretrytime != null)
                {
                    configMap.Add("afterpayenabledretrytime", afterpayenabledretrytime.InnerText);
                }

                var telemetrylastsendtimeinseconds = xmlDocument.SelectSingleNode("//telemetrylastsendtimeinseconds");
                if (telemetrylastsendtimeinseconds != null)
                {
                    configMap.Add("telemetrylastsendtimeinseconds", telemetrylastsendtimeinseconds.InnerText);
                }

                var telemetryfrequencyinseconds = xmlDocument.SelectSingleNode("//telemetryfrequencyinseconds");
                if (telemetryfrequencyinseconds != null)
                {
                    configMap.Add("telemetryfrequencyinseconds", telemetryfrequencyinseconds.InnerText);
                }

                // Matches each name anywhere in the document, so an element of the same name
                // nested under another parent would also be picked up.
                foreach (var elementName in NamedConfigElements)
                {
                    var namedNode = xmlDocument.SelectSingleNode("//" + elementName);
                    if (namedNode != null)
                    {
                        configMap.Add(elementName, namedNode.InnerText);
                    }
                }
            }

            // Set even when no document was loaded, so a missing file is not reread until
            // something writes it.
            updateSyncTime();
            configValues = configMap;
        }

        /// <summary>
        /// XPath 1.0 string literals have no escape character. A value with no apostrophe is
        /// wrapped in single quotes; a value with an apostrophe but no double quote is wrapped in
        /// double quotes. For a'b"c, the replace gives a',"'",'b"c, and the result is
        /// concat('a',"'",'b"c').
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains("'"))
            {
                return "'" + value + "'";
            }
            if (!value.Contains("\""))
            {
                return "\"" + value + "\"";
            }
            return "concat('" + value.Replace("'", "',\"'\",'") + "')";
        }

        /// <summary>
        /// In practice ConfigPath is never empty, so this returns the folder used by both
        /// constructors.
        /// </summary>
        private string GetFolderPath()
        {
            if (!String.IsNullOrEmpty(ConfigPath))
            {
                return Path.GetDirectoryName(ConfigPath);
            }
            return null;
        }


        private void updateSyncTime()
        {
            // Local time, so it can be compared with File.GetLastWriteTime in shouldReloadConfig.
            _lastSyncTime = DateTime.Now;
        }


        private XmlDocument GetConfigXmlDocument(string filePath)
        {
            // Callers in this class always pass a path; the fallback only applies when null is
            // passed.
            var configFilePath = filePath != null ? filePath :
                                 File.Exists(configPath) ? configPath : DEFAULT_CONFIG_FILE_PATH;
            FileInfo configFileInfo = new FileInfo(configFilePath);
            if (configFileInfo.Exists)
            {
                XmlDocument xml = new XmlDocument();
                // Without a resolver, external resources such as DTDs are not fetched while
                // loading.
                xml.XmlResolver = null;
                try
                {
                    // XmlException is retried as well, because a file read while another process
                    // is still writing it can parse as malformed. After the last attempt, an
                    // IOException propagates to the caller.
                    ExecuteWithRetry(() => xml.Load(configFileInfo.FullName), RetryLimit);
                }
                catch (XmlException)
                {
                    // Still malformed after the retries: ignore exception and return default.
                    return null;
                }
                return xml;
            }
            return null;
        }

        /// <summary>
        /// Only IOException and XmlException are retried; any other exception leaves at once. With
        /// a limit of 3, failures at retries 0, 1 and 2 sleep and try again, and a failure at
        /// retries 3 rethrows.
        /// </summary>
        private void ExecuteWithRetry(Action action, int retryLimit)
        {
            for (var retries = 0; ; retries++)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception e) when (e is IOException || e is XmlException)
                {
                    if (retries >= retryLimit)
                    {
                        throw;
                    }

                    // Sleep for 500, 1000 then 1500 miliseconds.
                    Thread.Sleep(500 * (retries + 1));
                    // The file may be accessed by another process, or read half-written while
                    // another process saves it; give it some time and then retry.
                }
            }
        }


        private string GetLookupKey()
        {
            return GetLookupKey(null);
        }

        /// <summary>
        /// An empty or null user means the current Env.UserName. In RemoteDeviceBased mode the
        /// device name is appended, so user "clerk" on device "POS2" gives "clerk:POS2".
        /// </summary>
        private string GetLookupKey(string user)
        {
            string userOrFullPath = string.IsNullOrEmpty(user) ? Env.UserName : user;
            // Reading PairingMode may itself re-sync the config from disk.
            if (PairingMode == RemoteDeviceBased)
            {
                userOrFullPath = userOrFullPath + ":" + GetDefaultPosName(PairingMode);
            }
            return userOrFullPath;
        }

        /// <summary>
        /// In any mode other than RemoteDeviceBased, and when no remote device name is set, this
        /// falls back to Env.DefaultPOSName.
        /// </summary>
        public static string GetDefaultPosName(string pairingMode)
        {
            if (pairingMode != RemoteDeviceBased)
            {
                return Env.DefaultPOSName;
            }
            else
            {
                var name = Env.GetRemoteDeviceName();
                if (string.IsNullOrEmpty(name))
                {
                    name = Env.DefaultPOSName;
                }
                return name;
            }
        }

        private void UpdateConfigValueAndWriteConfigXmlToDisk(string mapKey, string value)
        {
            string storedValue;
            // configValues is null before the first load, which is why it is checked here; after
            // ReadConfigXmlIntoMapIfNecessary it is always set.
            if (configValues != null && configValues.TryGetValue(mapKey, out storedValue) && storedValue == value)
            {
                return;
            }

            ReadConfigXmlIntoMapIfNecessary();
            configValues[mapKey] = value;
            persistFileToDisk();
        }

        /// <summary>
        /// Every in-memory change is saved through here.
        /// </summary>
        private void persistFileToDisk()
        {
            if (updateFileEnabled)
            {
                UpdateConfigXmlToDisk();
            }
            else
            {
                WriteConfigXmlToDisk();
            }

            // The sync time is taken after the save, so the write just made normally does not
            // trigger a reload of the same data.
            updateSyncTime();
        }

        /// <summary>
        /// Writes the current device first, then copies every other remotedevice element from the
        /// file on disk, leaving out the one whose computername equals PosName. The copy is read
        /// from disk because the caller may already have cleared its pairing element in memory.
        /// Each copied element must carry all five attributes, or a NullReferenceException is
        /// thrown.
        /// </summary>
        private void PopulateRemoteDevicePairingXmlNodes(XmlDocument xmlDocument, XmlElement pairingElement)
        {
            //
            // Raising the POS Configuration as a Remote device
            //
            var remoteDeviceElement = xmlDocument.CreateElement("remotedevice");
            remoteDeviceElement.SetAttribute("computername", PosName);
            remoteDeviceElement.SetAttribute("mid", DefaultMerchantID);
            remoteDeviceElement.SetAttribute("tid", DefaultTerminalID);
            remoteDeviceElement.SetAttribute("integrationkey", TerminalKey);
            remoteDeviceElement.SetAttribute("printertype", PrinterType);
            pairingElement.AppendChild(remoteDeviceElement);

            //
            // Mainting the Existing Remote Device configurations first
            //
            var remoteDeviceConfigurations = GetRemoteDevicePairingNodes()
                .Where<XmlNode>(node=> node.Attributes["computername"].Value != PosName);
            foreach (var node in remoteDeviceConfigurations)
            {
                var otherRemoteDeviceElement = xmlDocument.CreateElement("remotedevice");
                otherRemoteDeviceElement.SetAttribute("computername", node.Attributes["computername"].Value);
                otherRemoteDeviceElement.SetAttribute("mid", node.Attributes["mid"].Value);
                otherRemoteDeviceElement.SetAttribute("tid", node.Attributes["tid"].Value);
                otherRemoteDeviceElement.SetAttribute("integrationkey", node.Attributes["integrationkey"].Value);
                otherRemoteDeviceElement.SetAttribute("printertype", node.Attributes["printertype"].Value);
                pairingElement.AppendChild(otherRemoteDeviceElement);
            }
        }

        /// <summary>
        /// Keeps elements of the existing file that this class does not know, and replaces only
        /// those it manages. When the file is missing, it is first created in full from memory and
        /// given the access rule, then reopened below.
        /// </summary>
        private void UpdateConfigXmlToDisk()
        {
            if (!File.Exists(ConfigPath))
            {
                WriteConfigXmlToDisk();
                SetFileAccessRules(configPath);
            }

            // The document is loaded fresh from disk rather than from an in-memory copy.
            var xmlDocument = GetConfigXmlDocument(ConfigPath);
            var config = xmlDocument.DocumentElement;

            //Maintain Simple Config Nodes
            UpdateConfigElement("ttainstanceid", xmlDocument, config);
            UpdateConfigElement("afterpayenabled", xmlDocument, config);
            UpdateConfigElement("afterpayenabledretrytime", xmlDocument, config);

            //Shared Mid Tid List 
            var copyOfSharedMidTids = new Dictionary<string, string>(SharedMidTids);
            var sharedMidTidsElement = xmlDocument.GetElementsByTagName("sharedmidtids").Item(0) as XmlElement;
            if (sharedMidTidsElement == null)
            {
                sharedMidTidsElement = xmlDocument.CreateElement("sharedmidtids");
                config.AppendChild(sharedMidTidsElement);
            }

            sharedMidTidsElement.SetAttribute("migrated", SharedMidTidMigrated.ToString());
            // Setting IsEmpty removes all child elements but keeps the migrated attribute, so the
            // user list is rebuilt from memory below.
            sharedMidTidsElement.IsEmpty = true;

            foreach (var keyValuePair in copyOfSharedMidTids)
            {
                var sharedMidTidElement = xmlDocument.CreateElement("sharedmidtid");
                var lookupKey = keyValuePair.Key;
                sharedMidTidElement.SetAttribute("username", lookupKey);
                sharedMidTidElement.SetAttribute("midtid", keyValuePair.Value);
                var terminalKey = IntegrationKeys.ContainsKey(lookupKey) ? IntegrationKeys[lookupKey] : String.Empty;
                sharedMidTidElement.SetAttribute("integrationkey", terminalKey);

                sharedMidTidsElement.AppendChild(sharedMidTidElement);
            }

            var pairingElement = xmlDocument.GetElementsByTagName("pairing").Item(0) as XmlElement;
            if (pairingElement == null)
            {
                pairingElement = xmlDocument.CreateElement("pairing");
                config.AppendChild(pairingElement);
            }
            // RemoveAll also drops the pairing element's attributes. The mode, the visible
            // attribute and the device data are then written again from memory.
            pairingElement.RemoveAll();

            UpdateConfigElement("mode", "pairingMode", xmlDocument, pairingElement);
            SetPairingModeVisibleAttribute(pairingElement);
            if (PairingMode == RemoteDeviceBased)
            {
                PopulateRemoteDevicePairingXmlNodes(xmlDocument, pairingElement);
            }
            else
            {
                UpdateConfigElement("mid", xmlDocument, pairingElement);
                UpdateConfigElement("tid", xmlDocument, pairingElement);
                UpdateConfigElement("posname", xmlDocument, pairingElement);
                UpdateConfigElement("key", "pairingKey", xmlDocument, pairingElement);
                UpdateConfigElement("printertype", xmlDocument, pairingElement);
            }


            //Wipe out POS assemblies and reinsert them
            UpdateConfigElement("posassembly", xmlDocument, pairingElement);
            var posAssembliesElement = xmlDocument.GetElementsByTagName("posassemblies").Item(0) as XmlElement;
            if (posAssembliesElement == null)
            {
                posAssembliesElement = xmlDocument.CreateElement("posassemblies");
                config.AppendChild(posAssembliesElement);
            }

            // Clears the old posassembly children before they are rebuilt from the in-memory list.
            posAssembliesElement.IsEmpty = true;
            foreach (string pa in posAssemblies)
            {
                XmlElement posAssemblyElement = xmlDocument.CreateElement("posassembly");
                posAssemblyElement.InnerText = pa;
                posAssembliesElement.AppendChild(posAssemblyElement);
            }


            UpdateConfigElement("telemetryfrequencyinseconds", xmlDocument, config);
            UpdateConfigElement("telemetrylastsendtimeinseconds", xmlDocument, config);
            foreach (var elementName in NamedConfigElements)
            {
                UpdateConfigElement(elementName, xmlDocument, config);
            }

            // Saving uses the same retry pattern as loading, in case another process holds the
            // file.
            ExecuteWithRetry(() => xmlDocument.Save(ConfigPath), RetryLimit);
        }

        /// <summary>
        /// Builds the whole file from memory, so any element this class does not manage is lost.
        /// The root order is: ttainstanceid, afterpay settings, sharedmidtids, pairing,
        /// posassemblies, telemetry settings, then NamedConfigElements.
        /// </summary>
        private void WriteConfigXmlToDisk()
        {
            // Creates the folder if needed, so the first save on a new machine does not fail.
            if (!Directory.Exists(GetFolderPath()))
            {
                Directory.CreateDirectory(GetFolderPath());
            }

            XmlDocument xmlDocument = new XmlDocument();
            var config = xmlDocument.CreateElement("config");
            xmlDocument.AppendChild(config);

            AppendConfigElement("ttainstanceid", xmlDocument, config);
            AppendConfigElement("afterpayenabled", xmlDocument, config);
            AppendConfigElement("afterpayenabledretrytime", xmlDocument, config);

            //Shared Mid Tid List 
            var sharedMidTidsElement = xmlDocument.CreateElement("sharedmidtids");
            sharedMidTidsElement.SetAttribute("migrated", SharedMidTidMigrated.ToString());
            config.AppendChild(sharedMidTidsElement);

            var pairing = xmlDocument.CreateElement("pairing");
            config.AppendChild(pairing);
            var copyOfSharedMidTids = new Dictionary<string, string>(SharedMidTids);
            foreach (var keyValuePair in copyOfSharedMidTids)
            {
                var sharedMidTidElement = xmlDocument.CreateElement("sharedmidtid");
                var lookupKey = keyValuePair.Key;
                sharedMidTidElement.SetAttribute("username", lookupKey);
                sharedMidTidElement.SetAttribute("midtid", keyValuePair.Value);
                var terminalKey = IntegrationKeys.ContainsKey(lookupKey) ? IntegrationKeys[lookupKey] : String.Empty;
                sharedMidTidElement.SetAttribute("integrationkey", terminalKey);

                sharedMidTidsElement.AppendChild(sharedMidTidElement);
            }

            // A value missing from configValues produces no element, not an empty one, so the
            // default applies again on the next read.
            AppendConfigElement("mode", "pairingMode", xmlDocument, pairing);
            SetPairingModeVisibleAttribute(pairing);
            if (PairingMode == RemoteDeviceBased)
            {
                PopulateRemoteDevicePairingXmlNodes(xmlDocument, pairing);
            }
            else
            {
                AppendConfigElement("mid", xmlDocument, pairing);
                AppendConfigElement("tid", xmlDocument, pairing);
                AppendConfigElement("posname", xmlDocument, pairing);
                AppendConfigElement("key", "pairingKey", xmlDocument, pairing);
                AppendConfigElement("printertype", xmlDocument, pairing);
            }


            XmlElement posAssembliesElement = xmlDocument.CreateElement("posassemblies");
            config.AppendChild(posAssembliesElement);
            foreach (string pa in posAssemblies)
            {
                XmlElement posAssemblyElement = xmlDocument.CreateElement("posassembly");
                posAssemblyElement.InnerText = pa;
                posAssembliesElement.AppendChild(posAssemblyElement);
            }

            AppendConfigElement("telemetryfrequencyinseconds", xmlDocument, config);
            AppendConfigElement("telemetrylastsendtimeinseconds", xmlDocument, config);
            foreach (var elementName in NamedConfigElements)
            {
                AppendConfigElement(elementName, xmlDocument, config);
            }

            ExecuteWithRetry(() => xmlDocument.Save(ConfigPath), RetryLimit);
        }

        /// <summary>
        /// The attribute is written only when a mode element exists and visibility was read from
        /// the file; otherwise the getter's default of true applies.
        /// </summary>
        private void SetPairingModeVisibleAttribute(XmlElement pairingElement)
        {
            var modeElement = pairingElement.GetElementsByTagName("mode").Item(0) as XmlElement;
            if (modeElement != null && configValues.ContainsKey("isPairingModeVisible"))
            {
                modeElement.SetAttribute("visible", configValues["isPairingModeVisible"]);
            }
        }

        /// <summary>
        /// Reads the file currently on disk, and returns an empty sequence when it is missing or
        /// malformed.
        /// </summary>
        private IEnumerable<XmlNode> GetRemoteDevicePairingNodes()
        {
            var xmlDocument = GetConfigXmlDocument(ConfigPath);
            if (xmlDocument == null)
            {
                return Enumerable.Empty<XmlNode>();
            }

            var nodeList = xmlDocument.SelectNodes("//remotedevice");
            return nodeList == null ? Enumerable.Empty<XmlNode>() : nodeList.Cast<XmlNode>();
        }

        private void AppendConfigElement(string elementName, XmlDocument xmlDocument, XmlElement configRoot)
        {
            AppendConfigElement(elementName, elementName, xmlDocument, configRoot);
        }

        /// <summary>
        /// Adds an element only when the key is present in configValues. configValueKeyName lets
        /// the element name differ from the map key, as with key and pairingKey.
        /// </summary>
        private void AppendConfigElement(string elementName, string configValueKeyName, XmlDocument xmlDocument, XmlElement parentElement)
        {
            if (configValues.ContainsKey(configValueKeyName))
            {
                var newElement = parentElement.OwnerDocument.CreateElement(elementName);
                newElement.InnerText = configValues[configValueKeyName];
                parentElement.AppendChild(newElement);
            }
        }

        private void UpdateConfigElement(string elementName, XmlDocument xmlDocument, XmlElement configRoot)
        {
            UpdateConfigElement(elementName, elementName, xmlDocument, configRoot);
        }

        /// <summary>
        /// Updates the first descendant with that tag name, or appends a new one when there is
        /// none. When the key is absent from configValues, an existing element is left unchanged.
        /// </summary>
        private void UpdateConfigElement(string elementName, string configValueKeyName, XmlDocument xmlDocument, XmlElement parentElement)
        {
            if (configValues.ContainsKey(configValueKeyName))
            {
                var updateElement = parentElement.GetElementsByTagName(elementName).Item(0) as XmlElement;
                if (updateElement == null)
                {
                    updateElement = parentElement.OwnerDocument.CreateElement(elementName);
                    parentElement.AppendChild(updateElement);
                }
                
                updateElement.InnerText = configValues[configValueKeyName];
            }
        }

        /// <summary>
        /// When the counts are equal, the lists are compared as sorted sequences, so ["a","a","b"]
        /// and ["a","b","b"] still differ. Two nulls, or the same instance, count as equal; one
        /// null or a different count makes the lists unequal.
        /// </summary>
        private bool CheckListContentEquality<T>(List<T> list1, List<T> list2)
        {
            if (list1 != null && list2 != null && list1.Count == list2.Count)
            {
                return (list1.OrderBy(x => x).SequenceEqual(list2.OrderBy(x => x)));
            }

            if (list1 == list2)
            {
                // nulls are the same
                return true;
            }

            return false;
        }
    }
}
