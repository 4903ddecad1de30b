/*
 * Presents one configuration view over three stores: a main XML provider, a second XML provider
 * backed by "telemetry.xml", and a registry provider. Each getter reads one store, chosen per
 * setting, and most setters write to several so the copies stay in step. For terminal key, POS
 * name, printer type and default MID/TID, the read store depends on the pairing mode held in the
 * main XML store. MerchantID and TerminalID live in memory and fall back to the stored defaults.
 * Per-user MID, TID and key entries are copied from the registry into each XML store once, and the
 * auth headers are built from them.
 */
using System.Collections.Generic;
using System.Net;
using System.Web.UI;
using Mivolin.Common.Utility;


namespace Mivolin.Integ.Domain.Utilities
{
    public class ConfigProviderImpl : IMivolinConfigurationProvider
    {
        #region Private members ---------

        /// <summary>
        /// Kept only in memory for this instance and never written to a store; an empty value makes
        /// MerchantID and TerminalID fall back to the stored defaults.
        /// </summary>
        private string _merchantID = string.Empty;
        private string _terminalID = string.Empty;

        private readonly XmlConfigProvider xmlCfgProvider = new XmlConfigProvider();
        /// <summary>
        /// Second XML store; most setters mirror their value here, but among the getters only
        /// PosAssemblies returns a value read from it.
        /// </summary>
        private readonly XmlConfigProvider fossickerXmlProvider = new XmlConfigProvider("telemetry.xml", true);
        private readonly RegistryConfigProvider regCfgProvider = new RegistryConfigProvider();

        /// <summary>
        /// Appended straight onto InstallDirectory in TtaVersion, which is why it starts with a
        /// backslash.
        /// </summary>
        private string _relativePathToTtaDll = "\\Bin\\Mivolin.Integ.dll";

        private long _telemetryFrequencyInSeconds;
        private long _telemetryLastSendTimeInSeconds;


        #endregion

        #region Properties

        #region Integrator settings

        public string PairingMode 
        {
            get { return xmlCfgProvider.PairingMode; }
            set 
            { 
                if(PairingMode != value) 
                {
                    /* If a change in pairing mode then flush the Shared MID TID
                     * > if going from shared to user based then the TTA will load the user TID and MID
                     * > if going from user to shared based then the user will need to set the Shared MID TID via management application
                     * > if set it to the same then it will not be flushed
                     */ 
                    xmlCfgProvider.SharedMidTids.Clear();
                    fossickerXmlProvider.SharedMidTids.Clear();
                }
                // Written to both XML stores only. IsUsingXmlConfigProvider reads the main store,
                // so the new mode immediately changes where terminal key, POS name, printer type
                // and default MID/TID are read from.
                xmlCfgProvider.PairingMode = value;
                fossickerXmlProvider.PairingMode = value;
            } 
        }

        public bool IsPairingModeVisible => xmlCfgProvider.IsParingModeVisible;

        public string IntegrationServerBaseURL 
        {
            // For now only being used/persisted to registry by the TT Config app.
            // Does not change at runtime so does not need to be verified per transaction against xml never like the others
            get { return regCfgProvider.IntegrationServerBaseURL; }  
            set { regCfgProvider.IntegrationServerBaseURL = value; }
        }

        /// <summary>
        /// Read-only from the registry; FullMivolinIntegrationServerUrl uses it as the base and
        /// IsConfigSetProperly requires it to be non-empty.
        /// </summary>
        public string IntegrationServerTerminalsURL
        {
            get { return regCfgProvider.IntegrationServerTerminalsURL; }
        }

        public string AfterpayGatewayBaseURL
        {
            // For now only being used/persisted to registry by the TT Config app.
            // Does not change at runtime so does not need to be verified per transaction against xml never like the others
            get { return regCfgProvider.AfterpayGatewayBaseURL; }
            set { regCfgProvider.AfterpayGatewayBaseURL = value; }
        }

        public string AltPaymentServiceBaseURL
        {
            // For now only being used/persisted to registry by the TT Config app.
            // Does not change at runtime so does not need to be verified per transaction against xml never like the others
            get { return regCfgProvider.AltPaymentServiceBaseURL; }
            set { regCfgProvider.AltPaymentServiceBaseURL = value; }
        }

        public string MerchantID
        {
            get
            {
                // Setting null or empty restores the fallback, e.g. with nothing set and a default
                // of "M1" this returns "M1". The default is returned even when it is empty or
                // null.
                string merchantID = string.IsNullOrEmpty(_merchantID) ? DefaultMerchantID : _merchantID;
                return merchantID;
            }
            set { _merchantID = value; }
        }

        public string TerminalID
        {
            get
            {
                string terminalID = string.IsNullOrEmpty(_terminalID) ? DefaultTerminalID : _terminalID;
                return terminalID;
            }
            set
            {
                _terminalID = value;
            }
        }

        public string TerminalKey
        {
            // Read from the main XML store unless the pairing mode is "UserBased", in which case
            // it comes from the registry. The setter writes all three stores, so either read path
            // sees the new key.
            get { return IsUsingXmlConfigProvider() ? xmlCfgProvider.TerminalKey : regCfgProvider.TerminalKey; }
            set 
            { 
                xmlCfgProvider.TerminalKey = value; 
                regCfgProvider.TerminalKey = value;
                fossickerXmlProvider.TerminalKey = value;
            }
        }

        public string PosName
        {
            get { return IsUsingXmlConfigProvider() ? xmlCfgProvider.PosName : regCfgProvider.PosName; }  //still being set/used in registry
            set 
            { 
                xmlCfgProvider.PosName = value;
                regCfgProvider.PosName = value;
                fossickerXmlProvider.PosName = value;
                // Changing the POS name should not trigger a change to the PosAssembly list.
            }
        }

        public List<string> PosAssemblies
        {
            get { 
                // Read from the telemetry XML store, not from the main store that the setter and
                // AddPosAssembly also write.
                return fossickerXmlProvider.PosAssemblies;
            }
            set
            {
                // Nothing is cleared first: each item is passed to AddPosAssembly on both XML
                // stores, and a null list throws from the foreach.
                foreach (var posAssembly in value)
                {
                    xmlCfgProvider.AddPosAssembly(posAssembly);
                    fossickerXmlProvider.AddPosAssembly(posAssembly);
                }
            }
        }

        public void AddPosAssembly(string posAssembly)
        {
            xmlCfgProvider.AddPosAssembly(posAssembly);
            fossickerXmlProvider.AddPosAssembly(posAssembly);
        }

        public string PrinterType
        {
            //still being set/used in registry
            get { return IsUsingXmlConfigProvider() ? xmlCfgProvider.PrinterType : regCfgProvider.PrinterType; }
            set { regCfgProvider.PrinterType = value; xmlCfgProvider.PrinterType = value; fossickerXmlProvider.PrinterType = value; }
        }

        public string SharedMidTid
        {
            // Read and written through the XML stores only; the registry provider is not touched.
            get { return xmlCfgProvider.SharedMidTid; }
            set 
            { 
                xmlCfgProvider.SharedMidTid = value;
                fossickerXmlProvider.SharedMidTid = value;
            }
        }

        public Dictionary<string, string> SharedMidTids => xmlCfgProvider.SharedMidTids;

        public string LastTransactionID
        {
            // The last-transaction fields are read from the registry but written to both the
            // registry and the telemetry XML store; this class does not write them to the main XML
            // store.
            get { return regCfgProvider.LastTransactionID; }
            set { regCfgProvider.LastTransactionID = value; fossickerXmlProvider.LastTransactionID = value; }
        }

        public string LastTransactionAmount
        {
            get { return regCfgProvider.LastTransactionAmount; }
            set { regCfgProvider.LastTransactionAmount = value; fossickerXmlProvider.LastTransactionAmount = value; }
        }

        public string LastTransactionType
        {
            get { return regCfgProvider.LastTransactionType; }
            set { regCfgProvider.LastTransactionType = value; fossickerXmlProvider.LastTransactionType = value; }
        }

        public string LastTransactionCashoutAmount
        {
            get { return regCfgProvider.LastTransactionCashoutAmount; }
            set { regCfgProvider.LastTransactionCashoutAmount = value; fossickerXmlProvider.LastTransactionCashoutAmount = value; }
        }

        public string LastTransactionError
        {
            get { return regCfgProvider.LastTransactionError; }
            set { regCfgProvider.LastTransactionError = value; fossickerXmlProvider.LastTransactionError = value; }
        }
        public string DefaultMerchantID
        {
            // The read store follows the pairing mode as TerminalKey does; MerchantID falls back
            // to this value when no in-memory MID is set.
            get { return IsUsingXmlConfigProvider() ? xmlCfgProvider.DefaultMerchantID : regCfgProvider.DefaultMerchantID; }
            set 
            { 
                xmlCfgProvider.DefaultMerchantID = value;
                regCfgProvider.DefaultMerchantID = value;
                fossickerXmlProvider.DefaultMerchantID = value;
            }
        }

        public string DefaultTerminalID
        {
            get { return IsUsingXmlConfigProvider() ? xmlCfgProvider.DefaultTerminalID : regCfgProvider.DefaultTerminalID; }
            set 
            { 
                xmlCfgProvider.DefaultTerminalID = value;
                regCfgProvider.DefaultTerminalID = value;
                fossickerXmlProvider.DefaultTerminalID = value;
            }
        }

        public string FullMivolinIntegrationServerUrl
        {
            get
            {
                // Checks the base URL, MID and TID before building, so an incomplete setup throws
                // MivolinConfigurationNotSetException instead of yielding a partial URL. With base
                // "B", MID "M1" and TID "T9" the result is "B/M1/T9/". A base that already ends in
                // a slash gives a double slash.
                if (IsConfigSetProperly())
                {
                    return string.Format("{0}/{1}/{2}/", IntegrationServerTerminalsURL, MerchantID, TerminalID);
                }
                else
                    throw new MivolinConfigurationNotSetException();
            }
        }

        /// <summary>
        /// Retry and error-pause timings come only from the registry and cannot be set through this
        /// class.
        /// </summary>
        public int MilliSecondsBetweenRetries => regCfgProvider.MilliSecondsBetweenRetries;

        public int MilliSecondsToPauseOnError => regCfgProvider.MilliSecondsToPauseOnError;


        #region File Watcher settings

        public bool FileWatcherInterfaceEnabled
        {
            // File watcher settings, like the update management ones below, are read from the
            // registry and written to both the registry and the telemetry XML store.
            get { return regCfgProvider.FileWatcherInterfaceEnabled;  }
            set { regCfgProvider.FileWatcherInterfaceEnabled = value; fossickerXmlProvider.FileWatcherInterfaceEnabled = value; }
        }

        public string FileWatcherDirectory
        {
            get { return regCfgProvider.FileWatcherDirectory; }
            set { regCfgProvider.FileWatcherDirectory = value; fossickerXmlProvider.FileWatcherDirectory = value; }
        }

        #endregion

        public string InstallDirectory => regCfgProvider.InstallDirectory;

        public string FileWatcherFilePath => regCfgProvider.FileWatcherFilePath;

        public string LogFileUploadUrl
        {
            get { return regCfgProvider.LogFileUploadUrl; }
            set { regCfgProvider.LogFileUploadUrl = value; fossickerXmlProvider.LogFileUploadUrl = value; }
        }

        #region Afterpay Feature
        public bool AfterpayEnabled 
        { 
            // Afterpay and telemetry values are read from the main XML store and written to both
            // XML stores, not to the registry.
            get { return xmlCfgProvider.AfterpayEnabled; }
            set { xmlCfgProvider.AfterpayEnabled = value; fossickerXmlProvider.AfterpayEnabled = value; }
        }

        public long AfterpayEnabledRetryTime
        {
            get { return xmlCfgProvider.AfterpayEnabledRetryTime; }
            set { xmlCfgProvider.AfterpayEnabledRetryTime = value; fossickerXmlProvider.AfterpayEnabledRetryTime = value; }
        }
        #endregion

        #region Usage Metrics
        public long TelemetryFrequencyInSeconds
        {
            // Read-only through this class, taken from the main XML store.
            get { return xmlCfgProvider.TelemetryFrequencyInSeconds; }
        }

        public long TelemetryLastSendTimeInSeconds
        {
            get { return xmlCfgProvider.TelemetryLastSendTimeInSeconds; }
            set { xmlCfgProvider.TelemetryLastSendTimeInSeconds = value; fossickerXmlProvider.TelemetryLastSendTimeInSeconds = value; }
        }
        #endregion
        #region TT Update Management
        public bool TtaUpdateManagementEnabled
        {
            get { return regCfgProvider.TtaUpdateManagementEnabled;  }
            set { regCfgProvider.TtaUpdateManagementEnabled = value; fossickerXmlProvider.TtaUpdateManagementEnabled = value; }
        }

        public string TtaUpdateManagementTelemetryUrl
        {
            get { return regCfgProvider.TtaUpdateManagementTelemetryUrl;  }
            set { regCfgProvider.TtaUpdateManagementTelemetryUrl = value; fossickerXmlProvider.TtaUpdateManagementTelemetryUrl = value; }
        }

        public string TtaUpdateManagementReleaseUrl
        {
            get { return regCfgProvider.TtaUpdateManagementReleaseUrl;  }
            set { regCfgProvider.TtaUpdateManagementReleaseUrl = value; fossickerXmlProvider.TtaUpdateManagementReleaseUrl = value; }
        }

        public string TtaUpdateManagementTelemetryTapUrl
        {
            get { return regCfgProvider.TtaUpdateManagementTelemetryTapUrl;  }
            set { regCfgProvider.TtaUpdateManagementTelemetryTapUrl = value; fossickerXmlProvider.TtaUpdateManagementTelemetryTapUrl = value; }
        }

        public string TtaUpdateManagementDeploymentInfoUrl
        {
            get { return regCfgProvider.TtaUpdateManagementDeploymentInfoUrl;  }
            set { regCfgProvider.TtaUpdateManagementDeploymentInfoUrl = value; fossickerXmlProvider.TtaUpdateManagementDeploymentInfoUrl = value; }
        }

        public string TtaUpdateManagementMsiDownloadFailedUrl
        {
            get { return regCfgProvider.TtaUpdateManagementMsiDownloadFailedUrl;  }
            set { regCfgProvider.TtaUpdateManagementMsiDownloadFailedUrl = value; fossickerXmlProvider.TtaUpdateManagementMsiDownloadFailedUrl = value; }
        }

        public string TtaUpdateManagementOnPremFailureEndpoint
        {
            get { return regCfgProvider.TtaUpdateManagementOnPremFailureEndpoint;  }
            set { regCfgProvider.TtaUpdateManagementOnPremFailureEndpoint = value; fossickerXmlProvider.TtaUpdateManagementOnPremFailureEndpoint = value; }
        }

        public string TtaUpdateManagementDownloadLocation
        {
            get { return regCfgProvider.TtaUpdateManagementDownloadLocation;  }
            set { regCfgProvider.TtaUpdateManagementDownloadLocation = value; fossickerXmlProvider.TtaUpdateManagementDownloadLocation = value; }
        }

        /// <summary>
        /// Getting this value can write: when either XML store is missing the instance id, it is
        /// copied in from the registry. The setter updates both XML stores.
        /// </summary>
        public string TtaInstanceId
        {
            get
            {
                // Copy the registry based instance id to the file based providers when missing.
                if (string.IsNullOrEmpty(xmlCfgProvider.TtaInstanceId))
                {
                    xmlCfgProvider.TtaInstanceId = regCfgProvider.TtaInstanceId;
                }

                if (string.IsNullOrEmpty(fossickerXmlProvider.TtaInstanceId))
                {
                    fossickerXmlProvider.TtaInstanceId = regCfgProvider.TtaInstanceId;
                }
                // Always returns the main XML store's value; if the registry id is also empty,
                // that empty value is what comes back. The setter does not write the registry, so
                // an id set here is not copied back there.
                return xmlCfgProvider.TtaInstanceId; 
            }
            set
            {
                xmlCfgProvider.TtaInstanceId = value;
                fossickerXmlProvider.TtaInstanceId = value;
            }

        }

        public string TtaUpdateManagementUpdateReleaseName
        {
            get { return regCfgProvider.UpdateReleaseName;  }
            set { regCfgProvider.UpdateReleaseName = value; fossickerXmlProvider.UpdateReleaseName = value; }
        }

        public IList<Triplet> GetMidTidAndTerminalKeyForAllUsers()
        {
            // Each XML store has its own migrated flag, so each store is filled from the registry
            // on the first call that finds its flag unset, and later calls skip the copy. A
            // registry entry with MID "M1" and TID "T1" is stored as "M1,T1", with the key added
            // separately after Third is cast to string.
            if (!xmlCfgProvider.SharedMidTidMigrated)
            {
                var userMidTidTerminalKeys = regCfgProvider.GetUserMidTidTerminalKeyForAllUsers();

                foreach (var username in userMidTidTerminalKeys.Keys)
                {
                    var user = userMidTidTerminalKeys[username];
                    xmlCfgProvider.AddMidTidForUser(username, user.First + "," + user.Second);
                    xmlCfgProvider.AddIntegrationKeyForUser(username, (string)user.Third);
                }

                xmlCfgProvider.SharedMidTidMigrated = true;
            }

            if (!fossickerXmlProvider.SharedMidTidMigrated)
            {
                // The registry is read again here because the list from the block above exists
                // only inside that block, which ran only if the main store was unmigrated.
                var userMidTidTerminalKeys = regCfgProvider.GetUserMidTidTerminalKeyForAllUsers();

                foreach (var username in userMidTidTerminalKeys.Keys)
                {
                    var user = userMidTidTerminalKeys[username];
                    fossickerXmlProvider.AddMidTidForUser(username, user.First + "," + user.Second);
                    fossickerXmlProvider.AddIntegrationKeyForUser(username, (string)user.Third);
                }

                fossickerXmlProvider.SharedMidTidMigrated = true;
            }

            // Only the main XML store's list is returned.
            return xmlCfgProvider.GetAllMidTidTerminalKeyForAllUsers();
        }

        public WebHeaderCollection TtaUpdateManagementAuthHeaders
        {
            get
            {

                // When no users are found, an empty header collection is returned and no Mivolin
                // headers are sent.
                var headers = new WebHeaderCollection();

                // Reading this property can write: it runs the one-time registry-to-XML migration
                // when either store is unmigrated.
                var users = GetMidTidAndTerminalKeyForAllUsers();

                if (users.Count > 0)
                {
                    var mids = "";
                    var tids = "";
                    var keys = "";

                    if (users.Count > 0)
                    {
                        foreach (var user in users)
                        {
                            mids = mids + user.First + ",";
                            tids = tids + user.Second + ",";
                            keys = keys + user.Third + ",";
                        }

                        // Drops the trailing comma left by the loop. With users (M1,T1,K1) and
                        // (M2,T2,K2) the headers become "M1,M2", "T1,T2" and "K1,K2", in list
                        // order. The outer Count check guarantees each string has a comma to
                        // remove.
                        mids = mids.Substring(0, mids.Length - 1);
                        tids = tids.Substring(0, tids.Length - 1);
                        keys = keys.Substring(0, keys.Length - 1);
                    }

                    headers["X-Mivolin-Mids"] = mids;
                    headers["X-Mivolin-Tids"] = tids;
                    headers["X-Mivolin-Keys"] = keys;
                }

                return headers;
            }
        }
        public string TtaVersion
        {
            get
            {
                // The DLL path is the registry install directory plus "\Bin\Mivolin.Integ.dll", so
                // the install directory must not end with a backslash.
                string pathToIntegDll = regCfgProvider.InstallDirectory + _relativePathToTtaDll;
                return MivolinVersion.VersionNumber(pathToIntegDll).ToString();

            }
        }
        #endregion

        #endregion //Integrator settings

        #endregion


        #region Private methods
        private bool IsUsingXmlConfigProvider()
        { 
            // Ordinal, case-sensitive comparison: any mode other than exactly "UserBased",
            // including null or empty, reads from the main XML store.
            return ("UserBased" != xmlCfgProvider.PairingMode);
        }

        #endregion


        private bool IsConfigSetProperly()
        {
            // MerchantID and TerminalID already include the fallback to the stored defaults, so
            // configured defaults alone satisfy this check.
            return !string.IsNullOrEmpty(IntegrationServerTerminalsURL) &&
                !string.IsNullOrEmpty(TerminalID) &&
                !string.IsNullOrEmpty(MerchantID);
        }
    }
}
