/*
 * Holds one task's outcome: a result type, a message, an optional exception and a key-value bag.
 * TaskRunner merges that bag into the values it passes to later tasks. Failed, HasWarning and
 * Stopped each test a single result type, so at most one of them is true.
 */
using System;
using System.Collections.Generic;
using Mivolin.Common.Exceptions;

namespace Mivolin.Terminal.Adapter.Install.Framework
{
    public class TaskResult
    {
        private readonly string _message;
        private readonly TaskResultType _result;
        public Exception AssociatedException { get; set; }

        public TaskResult(TaskResultType result, string message)
        {
            _result = result;
            _message = message;
        }

        /// <summary>
        /// Only Success may omit a message; any other type throws TaskResultException here. Message
        /// is null for results built this way.
        /// </summary>
        public TaskResult(TaskResultType result)
        {
            if (result != TaskResultType.Success)
                throw new TaskResultException("You must specify a message unless task was completed successfully.");

            _result = result;
        }

        /// <summary>
        /// Created for every instance and never reassigned, so Values is never null.
        /// </summary>
        private readonly IDictionary<string, string> _values = new Dictionary<string, string>();

        public string Message
        {
            get { return _message; }
        }

        public TaskResultType Result
        {
            get { return _result; }
        }

        public bool Failed
        {
            get { return _result == TaskResultType.Error; }
        }

        public bool HasWarning
        {
            get { return _result == TaskResultType.Warning; }
        }

        public IDictionary<string, string> Values
        {
            get { return _values; }
        }

        public bool Stopped
        {
            get { return _result == TaskResultType.Stop; }
        }

    }

    public class TaskResultException : Exception
    {
        public TaskResultException(string message)
            : base(message)
        {
        }
    }




}
