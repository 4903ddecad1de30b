/*
 * A task that starts a program with arguments, waits for it to exit and turns the outcome into a
 * TaskResult. Exit code 0 is logged as success. Any other code is an error that names the code. An
 * exception while starting is passed to HandleTaskException. FileToRun and Arguments are set
 * through properties before Execute runs.
 */
using Mivolin.Common.Utility;

namespace Mivolin.Terminal.Adapter.Install.Framework.Tasks
{
	public class RunProgramWaitTask : Task
	{
	    private string _arguments;
		private string _fileToRun;
		/// <summary>
		/// Defaults to a ProcessStarter. The public constructor replaces it only with a non-null
		/// starter, and the protected constructor keeps the default.
		/// </summary>
		private readonly IProcessStarter _processStarter = new ProcessStarter();

	    public RunProgramWaitTask(IProcessStarter processStarter)
	    {
	        if (processStarter != null)
	            _processStarter = processStarter;
	    }

        protected RunProgramWaitTask()
        {
        }

        public string FileToRun
		{
            get { return _fileToRun; }
            set { _fileToRun = value; }
		}

        public string Arguments
        {
            get { return _arguments; }
            set { _arguments = value; }
        }

		public override TaskResult Execute()
		{
		    // Starts as success and is replaced only on a nonzero exit code or an exception.
		    var result = Success();

		    try
			{
                var exitCode = _processStarter.StartProcessWait(_fileToRun, _arguments);
                if (exitCode != 0)
                    result = Error(ErrorMessageBadReturnCode(exitCode));
				else
					LogSuccess();
			}
			catch (System.Exception ex)
			{
				result = HandleTaskException(ErrorMessage(), ex);
			}
			return result;
		}

        private string ErrorMessageBadReturnCode(int exitCode)
        {
            return
                string.Format(
                    "The program '{0}' did not run correctly. The exit code was {1} instead of 0. Please see the msiexec install log for details.",
                    _fileToRun, exitCode);
        }

	    private string ErrorMessage()
		{
			return string.Format("An error occurred while trying to start the program '{0}' in a new process.", _fileToRun);
		}

		private void LogSuccess()
		{
			Log(string.Format("The file '{0}' was successfully started in a new process.", _fileToRun));
		}
	}
}
