/*
 * Base addresses for the gateway in production, pre-production and test; each uses HTTPS and ends
 * with a slash.
 */
using System.Diagnostics.CodeAnalysis;

namespace Mivolin.Common.Settings
{
    [ExcludeFromCodeCoverage]
    public class AfterpayGatewayServers
    {
        public static string PRODUCTION = "https://afterpay-integration.paygate.example/";
        public static string PREPROD = "https://afterpay-integration.test.paygate.example/"; 
        public static string TEST = "https://afterpaysimulator.test.paygate.example/";
    }
}
