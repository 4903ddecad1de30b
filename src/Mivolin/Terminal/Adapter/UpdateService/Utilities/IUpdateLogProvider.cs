using log4net;

namespace Mivolin.Terminal.Adapter.UpdateService.Utilities
{
    /// <summary>
    /// The update service's log, at the registry's Updater.Log.File.
    /// </summary>
    public interface IUpdateLogProvider
    {
        ILog Logger { get; }
        void MakeLogFileReadableToAll();
    }
}
