/*
 * Contract that returns the updater's version as a string.
 */
namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public interface IUpdaterVersion
    {
        string GetUpdaterVersion();
    }
}
