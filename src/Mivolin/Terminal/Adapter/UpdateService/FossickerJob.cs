/*
 * Quartz job that launches the fossicker executable: Execute reads its path from the registry,
 * logs it and passes it to the process starter. The logger, starter and registry editor have
 * defaults that the setters can replace before Execute runs.
 */
using System;
using log4net;
using Quartz;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.UpdateService.Utilities;
using Mivolin.Common.Settings;

namespace Mivolin.Terminal.Adapter.UpdateService
{
	public class FossickerJob : IJob
	{
		private ILog _logger = NullLogger.Instance;

		private IProcessStarter _processStarter = new ProcessStarter();

		private IRegistryEditor _registryEditor = new RegistryEditor();

        public FossickerJob()
        {
        }

		public ILog Logger
		{
			get
			{
				if (_logger.GetType() == typeof (NullLogger))
					_logger = new UpdateLogProvider().Logger;
				return _logger;
			}
		}

		public IProcessStarter ProcessStarter
		{
			set { _processStarter = value; }
		}

		public IRegistryEditor RegistryEditor
		{
			set { _registryEditor = value; }
		}

		public void Execute(JobExecutionContext context)
		{
			try
			{
				string fileToRun = _registryEditor.GetRegistryValue(RegistryKeys.FOSSICKER_FILE_TO_RUN);
				Logger.InfoFormat("Service: Running fossicker, running file '{0}'", fileToRun);
				_processStarter.StartProcess(fileToRun);
            }
            catch (Exception e)
			{
				// Only the message is logged, and the exception does not reach Quartz.
				Logger.Info(e.Message);
			}
		}
	}
}
