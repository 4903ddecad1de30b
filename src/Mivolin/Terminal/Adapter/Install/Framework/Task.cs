/*
 * Base class for install and update steps. A subclass implements Execute and reports its outcome
 * as a TaskResult built by the Error, Stop, Warning and Success helpers, or by HandleTaskException
 * when it catches an exception. Steps pass data to one another through the Values dictionary,
 * which a caller can replace with one shared instance. Logger starts as a logger that discards
 * output until a real one is assigned.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Mivolin.Common.Utility;
using log4net;

namespace Mivolin.Terminal.Adapter.Install.Framework
{
    public abstract class Task : ITask
    {
        /// <summary>
        /// Subclasses can log before a real logger is set, because output goes nowhere until Logger
        /// is assigned.
        /// </summary>
        private ILog _logger = NullLogger.Instance;
        /// <summary>
        /// String-to-string data exchanged between steps; setting Values replaces the whole
        /// dictionary rather than merging into it.
        /// </summary>
        private IDictionary<string, string> _values = new Dictionary<string, string>();

        public log4net.ILog Logger 
        {
            get { return _logger; }
            set { _logger = value; }
        }

        /// <summary>
        /// Does nothing by default; subclasses override it for work to run after a step.
        /// </summary>
        public virtual void CleanUp()
        {
        }

        public IDictionary<string, string> Values
        {
            get { return _values; }
            set { _values = value; }
        }
        
        public abstract TaskResult Execute();

        protected TaskResult Error(string errorMessage)
        {
            return new TaskResult(TaskResultType.Error, errorMessage);
        }

        protected TaskResult Stop(string stopMessage)
        {
            return new TaskResult(TaskResultType.Stop, stopMessage);
        }

        protected TaskResult Warning(string message)
        {
            return new TaskResult(TaskResultType.Warning, message);
        }

        protected TaskResult Success()
        {
            return new TaskResult(TaskResultType.Success);
        }

        /// <summary>
        /// Puts the executing assembly name, with "Mivolin" removed, in front of message. For
        /// example, "Mivolin.Terminal" becomes ".Terminal". The args then fill the placeholders in
        /// message, so braces in message are still treated as format items.
        /// </summary>
        protected virtual void Log(string message, params string[] args)
        {
            var tag = Assembly.GetExecutingAssembly().GetName().Name.Replace("Mivolin", String.Empty);
            Logger.InfoFormat(string.Format("{0}: {1}", tag, message), args);
        }

        /// <summary>
        /// Logs the exception type, message and stack trace. It returns an Error result whose text
        /// leaves out the stack trace and which keeps the exception in AssociatedException, so
        /// callers such as DownloadTtaUpdateTask can report it.
        /// </summary>
        protected virtual TaskResult HandleTaskException(string message, Exception e)
        {
            string result = string.Format("{0} (Type: '{1}', Message: '{2}')", message, e.GetType(), e.Message);
            Logger.Info(result + " -- StackTrace: " + e.StackTrace);

            return new TaskResult(TaskResultType.Error, result)
                                    {
                                        AssociatedException = e
                                    };
        }
    }
}
