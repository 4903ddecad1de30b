/*
 * Registers one log4net logger with the container under the key "logger". The logger writes to a
 * file whose location is read from the registry, with environment variables such as %TEMP%
 * expanded.
 */
using System;
using Castle.MicroKernel.Facilities;
using Mivolin.Common.Settings;
using Mivolin.Common.Utility;

namespace Mivolin.Terminal.Adapter.Updater.Utilities
{
    [CoverageEx]
    public class UpdateLoggingFacility : AbstractFacility
    {
        protected override void Init()
        {
            var registryEditor = new RegistryEditor();
            string logFileLocation = Environment.ExpandEnvironmentVariables(
                registryEditor.GetRegistryValue(RegistryKeys.UPDATE_SERVICE_LOGGING_FILE_LOCATION)
            );

            var logProvider = new LogProvider(logFileLocation);

            Kernel.AddComponentInstance("logger", typeof(log4net.ILog), logProvider.Logger);
        }
    }
}
