/*
 * Entry point of the telemetry process: builds the IoC container, resolves a TelemetryRunner from
 * it and runs telemetry.
 */
using System;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Integ.Domain.Utilities.TelemetryFactory;


namespace Mivolin.Terminal.Adapter.Telemetry
{
    public static class TelemetryStart
    {
        [STAThread]

        public static void Main(string[] args)
        {
            // Has to come first, as the Resolve call below uses this container.
            IoC.Initialise(ContainerBuilder.Build());
            var telemetryRunner = IoC.Resolve<TelemetryRunner>();
            telemetryRunner.RunTelemetry();
        }
    }
}
