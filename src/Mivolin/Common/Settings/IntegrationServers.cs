/*
 * Fixed HTTPS addresses for the integration servers, telemetry pages and update-management
 * endpoints. Every host lies under one of the two domains RequestFactory accepts, so requests
 * built with its checks on will pass them. The fields are public static and not readonly, so code
 * elsewhere can reassign them.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivolin.Common.Settings
{
    [ExcludeFromCodeCoverage]
    public class IntegrationServers
    {
        /// <summary>
        /// Two further production bases alongside PRODUCTION; like the three environment bases
        /// below, they end with a slash.
        /// </summary>
        public static string PRE_AUGUST2018_PRODUCTION = "https://integrationtransient.paygate.example/";
        public static string POST_JAN2020_PRODUCTION   = "https://integrationtta.paygate.example/";
        
        public static string PRODUCTION = "https://integration.paygate.example/";
        public static string PREPROD    = "https://integration.test.paygate.example/";
        public static string TEST       = "https://integrationsimulator.test.paygate.example/";

        /// <summary>
        /// These form two success/fallback pairs: each success page sits on the telemetry host and
        /// each fallback page on the downloads host.
        /// </summary>
        public static string TELEMETRY_SUCCESS = "https://integrationtelemetry.paygate.example/update_success.html";
        public static string TELEMETRY_FALLBACK = "https://integrationdownloads.paygate.example/update_failure.html";
        public static string TELEMETRY_2020_SUCCESS = "https://integrationtelemetry.paygate.example/update_success2020.html";
        public static string TELEMETRY_2020_FALLBACK = "https://integrationdownloads.paygate.example/update_failure2020.html";

        /// <summary>
        /// Four of these six entries live on one cloud host; the tap and failure entries use the
        /// downloads host instead.
        /// </summary>
        public static string UPDATE_MANAGEMENT_DEPLOYMENT_INFO_URL = "https://tta-upgrader.prd.paygate-cloud.example/deploymentInfo";
        public static string UPDATE_MANAGEMENT_MSI_DOWNLOAD_FAILED_URL = "https://tta-upgrader.prd.paygate-cloud.example/msiDownloadFailed";
        public static string UPDATE_MANAGEMENT_RELEASE_URL = "https://tta-upgrader.prd.paygate-cloud.example/release";
        public static string UPDATE_MANAGEMENT_TELEMETRY_URL = "https://tta-upgrader.prd.paygate-cloud.example/telemetry";
        public static string UPDATE_MANAGEMENT_TELEMETRY_TAP_URL = "https://integrationdownloads.paygate.example/telemetry";
        public static string UPDATE_MANAGEMENT_TELEMETRY_FAILED_URL = "https://integrationdownloads.paygate.example/tta_update_management_failure.html";
    }
}
