namespace Mivolin.Common.Settings
{
    [CoverageEx]
    public class AfterpayGatewayServers
    {
        public static string PRODUCTION = "https://afterpay-integration.paygate.example/";
        public static string PREPROD = "https://afterpay-integration.test.paygate.example/";
        public static string TEST = "https://afterpaysimulator.test.paygate.example/";
    }
}
