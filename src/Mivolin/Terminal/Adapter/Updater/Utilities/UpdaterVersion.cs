using System.Reflection;

namespace Mivolin.Terminal.Adapter.Updater.Utilities
{
    public class UpdaterVersion : IUpdaterVersion
    {
        /// <summary>
        /// Reports the assembly version of this executable, not the version of the adapter being
        /// updated.
        /// </summary>
        public string GetUpdaterVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
