/*
 * Contract for the adapter's configuration store. It covers server and gateway URLs, merchant and
 * terminal pairing details, the last transaction's outcome, file-watcher settings, telemetry
 * timing and update-management endpoints. Most members are read-write strings, while derived
 * values such as the full server URL, the terminals URL, the install directory and retry delays
 * are read-only. Pairings for all users are returned as System.Web.UI Triplet objects.
 */
using System.Collections.Generic;
using System.Net;
using System.Web.UI;

namespace Mivolin.Integ.Domain.Utilities
{
    public interface IMivolinConfigurationProvider
    {
        string IntegrationServerBaseURL { get; set; }

        string IntegrationServerTerminalsURL { get; }

        string AfterpayGatewayBaseURL { get; set; }

        string AltPaymentServiceBaseURL { get; set; }

        string MerchantID { get; set; }
 
        string TerminalID { get; set; }
 
        string TerminalKey { get; set; }
 
        string PairingMode { get; set; }
 
        string PosName { get; set; }

        string PrinterType { get; set; }

        string SharedMidTid { get; set; }

        Dictionary<string, string> SharedMidTids { get; }

        /// <summary>
        /// The last transaction's details, including its amounts, are held as strings rather than
        /// numbers.
        /// </summary>
        string LastTransactionID { get; set; }

        string LastTransactionAmount { get; set; }

        string LastTransactionType { get; set; }

        string LastTransactionCashoutAmount { get; set; }

        string LastTransactionError { get; set; }

        string DefaultMerchantID { get; set; }

        string DefaultTerminalID { get; set; }

        string FullMivolinIntegrationServerUrl { get; }

        int MilliSecondsBetweenRetries { get; }

        int MilliSecondsToPauseOnError { get; }

        bool FileWatcherInterfaceEnabled { get; set; }

        string FileWatcherDirectory { get; set; }

        string InstallDirectory { get; }

        string FileWatcherFilePath { get; }

        string LogFileUploadUrl { get; set; }

        IList<Triplet> GetMidTidAndTerminalKeyForAllUsers();

        bool AfterpayEnabled { get; set; }

        long AfterpayEnabledRetryTime { get; set; }

        long TelemetryFrequencyInSeconds { get; }

        /// <summary>
        /// Settable, while the frequency above is read-only; the InSeconds suffix gives the unit of
        /// both.
        /// </summary>
        long TelemetryLastSendTimeInSeconds { get; set; }

        bool TtaUpdateManagementEnabled { get; set; }

        string TtaUpdateManagementReleaseUrl { get; set; }

        string TtaUpdateManagementTelemetryUrl { get; set; }

        string TtaUpdateManagementTelemetryTapUrl { get; set; }

        string TtaUpdateManagementDeploymentInfoUrl { get; }

        string TtaUpdateManagementMsiDownloadFailedUrl { get; }

        string TtaUpdateManagementOnPremFailureEndpoint { get; }

        string TtaUpdateManagementDownloadLocation { get; set; }

        string TtaInstanceId { get; set; }

        /// <summary>
        /// Returned as a WebHeaderCollection, the same type HttpWebRequest.Headers uses.
        /// </summary>
        WebHeaderCollection TtaUpdateManagementAuthHeaders { get; }

        string TtaVersion { get; }

        string TtaUpdateManagementUpdateReleaseName { get; set; }

        /// <summary>
        /// The property has no setter; entries are added through AddPosAssembly.
        /// </summary>
        List<string> PosAssemblies { get; }

        void AddPosAssembly(string posAssembly);
    }
}
