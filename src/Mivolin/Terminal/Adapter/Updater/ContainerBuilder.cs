/*
 * Builds the dependency container for the updater, or returns the one IoC already holds so that a
 * second call does not register everything again. The logging facility is added first. Then each
 * service interface is bound to its implementation under a string key, and each task type is
 * registered by its concrete class so it can be resolved with the services above filled in. Build
 * does not store the container it creates; the caller passes it to IoC.
 */
using Castle.Windsor;
using Mivolin.Common.Network;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Integ.Domain.Utilities.TelemetryFactory;
using Mivolin.Terminal.Adapter.Install.Framework;
using Mivolin.Terminal.Adapter.Updater.Tasks;
using Mivolin.Terminal.Adapter.Updater.Utilities;

namespace Mivolin.Terminal.Adapter.Updater
{
    [CoverageEx]
    public static class ContainerBuilder
    {
        public static IWindsorContainer Build()
        {           
            // When a container already exists, it is returned unchanged and nothing below runs, so
            // the registrations here only reach a freshly built container.
            if (IoC.Container != null) return IoC.Container;

            var container = new WindsorContainer();            
            
            // Registers a log4net logger instance under the key "logger". The constructors of the
            // log scanner and of the telemetry builder take an ILog and depend on it.
            container.AddFacility<UpdateLoggingFacility>();
            // Each key is a unique string. Whenever the interface (the first type) is requested,
            // the container builds the second type, the implementation.
            container.AddComponent("registry.editor", typeof(IRegistryEditor), typeof(RegistryEditor));
            container.AddComponent("selective.update", typeof(ISelectiveUpdate), typeof(SelectiveUpdate));
            container.AddComponent("file.downloader", typeof(IFileDownloader), typeof(FileDownloader));
            container.AddComponent("process.starter", typeof(IProcessStarter), typeof(ProcessStarter));
            container.AddComponent("user.permissions", typeof(IUserPermissions), typeof(UserPermissions));
            container.AddComponent("text.downloader", typeof (ITextDownloader), typeof (TextDownloader));
            container.AddComponent("config.provider", typeof(IMivolinConfigurationProvider), typeof(ConfigProviderImpl));
            container.AddComponent("telemetry.utils", typeof(ITelemetryUtils), typeof(TelemetryUtils));
            container.AddComponent("updater.telemetry", typeof(IUpdaterTelemetry), typeof(UpdaterTelemetry));
            container.AddComponent("tta.log.file.parser", typeof(ITtaLogScanner), typeof(TtaLogScanner));
            container.AddComponent("request.factory", typeof(IRequestFactory), typeof(RequestFactory));
            container.AddComponent("updater.version", typeof(IUpdaterVersion), typeof(UpdaterVersion));

            // Add tasks to be run - Need to be very deliberate and unique about naming these components - castle-windsor seems to have problems if the Add Component by reference/type like this leads to name clashes
            container.AddComponent("verify.server.connectivity", typeof(VerifyServerConnectivityTask));
            container.AddComponent("confirm.running.as.admin.task", typeof(ConfirmRunningAsAdminTask));
            container.AddComponent("confirm.update.needed.task", typeof(ConfirmUpdateNeededTask));
            container.AddComponent("download.installer.task", typeof(DownloadInstallerTask));
            container.AddComponent("start.installer.task", typeof(StartInstallerTask));            
            container.AddComponent("report.telemetry.task", typeof(ReportTelemetryTask));
            container.AddComponent("check.tta.update.task", typeof(CheckPendingUpdateTask));
            container.AddComponent("download.tta.update.task", typeof(DownloadTtaUpdateTask));
            container.AddComponent("remove.tta.update.task", typeof(RemoveInstallerTask));            
            container.AddComponent("report.update.success.task", typeof(ReportInstallerSuccessTask));
            container.AddComponent("check.production.installation.task", typeof(CheckProductionInstallation));
            
            return container;            
        }
    }
}
