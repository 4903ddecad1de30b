/*
 * Declares one method that returns the updater version as a plain string.
 */
namespace Mivolin.Terminal.Adapter.Updater.Utilities
{
    public interface IUpdaterVersion
    {
        string GetUpdaterVersion();
    }
}
