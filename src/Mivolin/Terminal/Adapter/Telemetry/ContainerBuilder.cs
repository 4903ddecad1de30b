/*
 * Builds the Castle Windsor container for the telemetry service. The logging facility registers
 * the ILog instance that the loader and the log scanner receive. The runner and each service
 * interface are then registered against their implementations under fixed keys. The new container
 * is returned but is not stored into IoC.Container here.
 */
using Castle.Windsor;
using Mivolin.Common.Utility;
using Mivolin.Common.Network;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Integ.Domain.Utilities.TelemetryFactory;
using Mivolin.Terminal.Adapter.Telemetry.Utilities;

namespace Mivolin.Terminal.Adapter.Telemetry
{
    [CoverageEx]
    public static class ContainerBuilder
    {
        public static IWindsorContainer Build()
        {
            // An existing container is returned as it is, so none of the registrations below are
            // applied to it.
            if (IoC.Container != null) return IoC.Container;

            var container = new WindsorContainer();
            container.AddFacility<TelemetryLoggingFacility>();

            container.AddComponent<TelemetryRunner>();

            container.AddComponent("telemetry.client", typeof(ITelemetryClient), typeof(TelemetryClientImpl));
            container.AddComponent("telemetry.loader", typeof(ITelemetryLoader), typeof(TelemetryLoader));

            container.AddComponent("configuration.provider", typeof(IMivolinConfigurationProvider), typeof(ConfigProviderImpl));
            container.AddComponent("request.factory", typeof(IRequestFactory), typeof(RequestFactory));
            container.AddComponent("registry.editor", typeof(IRegistryEditor), typeof(RegistryEditor));
            
            container.AddComponent("telemetry.utils", typeof(ITelemetryUtils), typeof(TelemetryUtils));
            container.AddComponent("log.scanner", typeof(ITtaLogScanner), typeof(TtaLogScanner));
            container.AddComponent("updater.version", typeof(IUpdaterVersion), typeof(UpdaterVersion));
            container.AddComponent("security.protocol", typeof(ISecurityProtocol), typeof(SecurityProtocol));

            return container;
        }
    }
}
