namespace Mivolin.Terminal.Adapter.Updater.Utilities
{
    /// <summary>
    /// The names the updater's telemetry travels under, as form fields or as request headers.
    /// </summary>
    public interface ITelemetryNameFormat
    {
        string Mids { get; }
        string Tids { get; }
        string DotNetVersions { get; }
        string ClrVersion { get; }
        string OsVersion { get; }
        string OsServicePack { get; }
        string OsPlatform { get; }
        string PosVendor { get; }
        string PosName { get; }
        string PosVersion { get; }
        string PosSiteReference { get; }
        string TtaId { get; }
        string CurrentVersion { get; }
        string UpdaterVersion { get; }
    }
}
