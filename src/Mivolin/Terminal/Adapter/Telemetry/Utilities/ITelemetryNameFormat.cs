/*
 * Exposes one read-only string for each telemetry field: pairings, .NET and CLR versions,
 * operating system version, name and platform, adapter ID, current and updater versions, POS
 * details and the highest default TLS version.
 */
namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public interface ITelemetryNameFormat
    {
        string Pairings { get; }

        string DotNetVersions { get; }

        string ClrVersion { get; }

        string OsVersion { get; }

        string OsName { get; }

        string OsPlatform { get; }

        string TtaId { get; }

        string CurrentVersion { get; }

        string UpdaterVersion { get; }

        string PosVendor { get; }

        string PosName { get; }

        string PosAssemblies { get; }

        string PosVersion { get; }

        string PosSiteReference { get; }

        string HighestDefaultTlsVersion { get; }
    }
}
