/*
 * Castle facility that reads the telemetry log file path from the registry and expands its
 * environment variables. It builds a LogProvider for that path, makes the file readable to all,
 * and registers the resulting ILog under the key "logger".
 */
using Castle.Core;
using Castle.MicroKernel;
using Castle.MicroKernel.Facilities;
using System;
using Mivolin.Common.Settings;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain.Utilities;
using log4net;

namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    [CoverageEx]
    public class TelemetryLoggingFacility : AbstractFacility
    {
        protected override void Init()
        {
            var registryEditor = new RegistryEditor();

            string location = Environment.ExpandEnvironmentVariables(registryEditor.GetRegistryValue(RegistryKeys.TELEMETRY_SERVICE_LOGGING_FILE_LOCATION));
            var provider = new LogProvider(location);
            provider.MakeLogFileReadableToAll();
            Kernel.AddComponentInstance("logger", typeof(ILog), provider.Logger);
        }
    }
}
