using Castle.MicroKernel.Facilities;
using Castle.Windsor;
using log4net;
using Mivolin.Common.Utility;

namespace Mivolin.Terminal.Adapter.RMS.Interface.Utility
{
	/// <summary>
	/// The hooks' container. Components are singletons, so the receipt handler that a hook gives
	/// the session is the one TTAManager writes receipts through. The hooks log to the adapter's
	/// log; classes with a LoggerProperty get that logger.
	/// </summary>
	[CoverageEx]
	public class ContainerBuilder
	{
		public IWindsorContainer Build()
		{
			var container = new WindsorContainer();
			container.Kernel.AddComponentInstance("logger", typeof(ILog), new LogProvider().Logger);
			container.AddComponent("registry.helper", typeof(IRegistryHelper), typeof(RegistryHelper));
			container.AddComponent("message.box.provider", typeof(IMessageBoxProvider), typeof(MessageBoxProvider));
			container.AddComponent("multiple.tender.processor", typeof(IMultipleTenderProcessor), typeof(MultipleTenderProcessor));
			container.AddComponent("receipt.handler", typeof(IReceiptHandler), typeof(ReceiptHandler));
			container.AddComponent("tender.processor", typeof(ITenderProcessor), typeof(TenderProcessor));
			container.AddComponent("tta.manager", typeof(ITTAManager), typeof(TTAManager));
			return container;
		}
	}
}
