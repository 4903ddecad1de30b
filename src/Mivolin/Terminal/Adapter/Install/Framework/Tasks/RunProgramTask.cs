/*
 * Runs an external program, waits for it to exit and turns its exit code into a task result. The
 * exit code is also stored in the shared Values collection as a string, so later tasks can read
 * it. Subclasses set FileToRun and ArgsForRun before calling Execute, and they can change the
 * error text and the success log through the two virtual hooks.
 */
using System;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.Updater.Utilities;

namespace Mivolin.Terminal.Adapter.Install.Framework.Tasks
{
    public class RunProgramTask : Task
    {
        private string _fileToRun;
        private string _argsForRun;
        /// <summary>
        /// Only the protected parameterless constructor keeps this default; the public constructor
        /// replaces it with the injected starter.
        /// </summary>
        private readonly IProcessStarter _processStarter = new ProcessStarter();

        public RunProgramTask(IProcessStarter processStarter)
        {
            _processStarter = processStarter;
        }

        protected RunProgramTask()
        {
        }

        public string FileToRun
        {
            get
            {
                return _fileToRun;
            }
            set
            {
                _fileToRun = value;
            }
        }

        public string ArgsForRun
        {
            get
            {
                return _argsForRun;
            }
            set
            {
                _argsForRun = value;
            }
        }

        public override TaskResult Execute()
        {
            Log("RunProgramTask: started.");

            var taskResult = Success();

            try
            {
                var exitCode = _processStarter.StartProcessWait(_fileToRun, _argsForRun);
                Log(string.Format("RunProgramTask: process return code {0}", exitCode));
                Values[ValueNames.PROCESS_EXIT_CODE] = exitCode.ToString();
                // Called whenever the process returns, whatever its exit code, so it only records
                // that the program was started.
                LogSuccess();

                // Exit codes 0, 3010 and 100 all count as success. Any other code, for example 1,
                // replaces the Success result with an Error that carries that code.
                var succeeded = exitCode == 0 || exitCode == 3010 || exitCode == 100;
                if (!succeeded)
                {
                    var message = string.Format("Running the file failed with result code {0}", exitCode);
                    taskResult = new TaskResult(TaskResultType.Error, message);
                }
            }
            catch (Exception e)
            {
                // If starting or waiting on the process throws, the exception becomes the task
                // result instead of propagating, and the overridable message describes it.
                taskResult = HandleTaskException(ErrorMessage(), e);
            }

            Log(string.Format("RunProgramTask: completed with result {0}", taskResult.Result));

            return taskResult;
        }

        protected virtual string ErrorMessage()
        {
            return string.Format("An error occurred while trying to start the program '{0}' in a new process.", _fileToRun);
        }

        protected virtual void LogSuccess()
        {
            Log(string.Format("The command '{0}' was successfully started in a new process.", _fileToRun));
        }
    }
}
