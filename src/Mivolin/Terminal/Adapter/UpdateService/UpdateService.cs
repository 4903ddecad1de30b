/*
 * Windows service shell: OnStart passes the first start argument (empty if none) and the current
 * UTC time to a new Service, and OnStop stops it.
 */
using System.ServiceProcess;
using Mivolin.Terminal.Adapter.UpdateService.Utilities;

namespace Mivolin.Terminal.Adapter.UpdateService
{
	public partial class UpdateService : ServiceBase
	{
		private Service _service;

		public UpdateService()
		{
			InitializeComponent();
		}

		protected override void OnStart(string[] args)
		{
			string arg = string.Empty;
			if (args.Length > 0)
				arg = args[0];

			_service = new Service(new UpdateLogProvider());
			_service.Start(arg, System.DateTime.UtcNow);
		}

		protected override void OnStop()
		{
			_service.Stop();
		}
	}
}
