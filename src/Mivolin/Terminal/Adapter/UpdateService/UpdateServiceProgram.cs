using System.ServiceProcess;

namespace Mivolin.Terminal.Adapter.UpdateService
{
	static class UpdateServiceProgram
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main()
		{
			var servicesToRun = new ServiceBase[]
			                    	{
			                    		new UpdateService()
			                    	};
			// Blocks until the service stops; the service control manager must start the process.
			ServiceBase.Run(servicesToRun);
		}
	}
}
