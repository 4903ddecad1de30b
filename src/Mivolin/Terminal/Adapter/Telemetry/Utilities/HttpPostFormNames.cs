/*
 * Supplies the fixed camelCase key names for the telemetry dictionary, and thus the JSON property
 * names sent to the server. TelemetryLoader uses one static instance, so changing a string here
 * renames that field on the wire.
 */
namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public class HttpPostFormNames : ITelemetryNameFormat
    {
        /// <summary>
        /// Key for the list of MidTidPairing objects, which the client's converter writes as
        /// objects with mid and tids.
        /// </summary>
        public string Pairings { get { return "pairings"; } }
        public string DotNetVersions { get { return "dotNetVersions"; } }
        public string ClrVersion { get { return "clrVersion"; } }

        public string OsVersion { get { return "osVersion"; } }
        public string OsName { get { return "osName"; } }
        public string OsPlatform { get { return "osPlatform"; } }

        public string PosVendor { get { return "posVendor"; } }
        public string PosName { get { return "posName"; } }
        public string PosAssemblies { get { return "posAssemblies"; } }
        public string PosVersion { get { return "posVersion"; } }
        public string PosSiteReference { get { return "posSiteReference"; } }

        public string TtaId { get { return "ttaId"; } }
        public string CurrentVersion { get { return "currentVersion"; } }
        public string UpdaterVersion { get { return "updaterVersion"; } }

        public string HighestDefaultTlsVersion { get { return "highestDefaultTlsVersion"; } }
    }
}
