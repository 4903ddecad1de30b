namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public class UpdaterVersion : IUpdaterVersion
    {
        public string GetUpdaterVersion()
        {
            // Reports the assembly version of this assembly, not its informational version.
            return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
