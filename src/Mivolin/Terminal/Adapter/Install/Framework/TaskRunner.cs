/*
 * Runs tasks in order. Before each task runs, it receives the shared values dictionary, and the
 * task's own result values are merged back afterwards, so later tasks see what earlier ones
 * produced. The outcome is signalled through Environment.ExitCode, which is reset to 0 at the
 * start and set to 1 by NotifyError. A Stop or Error result ends the run after a notification,
 * while a warning is notified and the run continues. Notices always go to the Windows event log,
 * with the program name as source, and to a message box only when popups are enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;

namespace Mivolin.Terminal.Adapter.Install.Framework
{
    public class TaskRunner : ITaskRunner
    {
        private readonly bool _displayPopups;
        private readonly string _programName;
        /// <summary>
        /// Each merge replaces this dictionary rather than changing it. That is why task.Values is
        /// assigned fresh before every task.
        /// </summary>
        private IDictionary<string, string> _values = new Dictionary<string, string>();

        public TaskRunner(bool displayPopups, string programName)
        {
            _displayPopups = displayPopups;
            _programName = programName;
        }

        public IDictionary<string, string> Values
        {
            get { return _values; }
        }

        public void RunTasks(IList<ITask> tasks)
        {
            Environment.ExitCode = 0;

            foreach (ITask task in tasks)
            {
                task.Values = _values;
                var result = RunTask(task);
                // Cleanup runs even when the task failed. If Execute throws, neither the cleanup
                // nor the rest of the list runs.
                RunTaskCleanUp(task);

                if (result.Stopped) NotifyStop(result.Message);
                if (result.Failed) NotifyError(result.Message);

                // Because of this break, a stopped or failed task's values are not merged, and its
                // warning check is skipped.
                if (result.Failed || result.Stopped)
                {
                    break;
                }
                if (result.HasWarning) NotifyWarning(result.Message);

                // The task's values come last in the merge, so they win on a duplicate key. For
                // example, {a:1} merged with {a:2, b:3} gives {a:2, b:3}.
                if (result.Values != null)
                    _values = MergeValues(Values, result.Values);
            }
        }

        public void NotifyStop(string message)
        {
            if (_displayPopups) MessageBox.Show(message, _programName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            EventLog.WriteEntry(_programName, message, EventLogEntryType.Information);
        }

        private TaskResult RunTask(ITask task)
        {
            return task.Execute();
        }

        public void NotifyWarning(string message)
        {
            if (_displayPopups) MessageBox.Show(message, _programName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            EventLog.WriteEntry(_programName, message, EventLogEntryType.Warning);
        }

        public void NotifyError(string message)
        {
            if (_displayPopups) MessageBox.Show(message, _programName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            EventLog.WriteEntry(_programName, message, EventLogEntryType.Error);
            // BackupTaskRunner and UpdateRunner read this exit code after the run.
            Environment.ExitCode = 1;
        }

        private void RunTaskCleanUp(ITask task)
        {
            try
            {
                // Any exception from cleanup is discarded, so it cannot end the run.
                task.CleanUp();
            }
            catch
            {
            };
        }

        /// <summary>
        /// Builds a new dictionary without changing any input. Later dictionaries overwrite earlier
        /// ones key by key, and a null entry in the array throws.
        /// </summary>
        public static IDictionary<TKey, TValue> MergeValues<TKey, TValue>(
            params IDictionary<TKey, TValue>[] dictionaries)
        {
            var mergedDictionary = new Dictionary<TKey, TValue>();

            foreach (IDictionary<TKey, TValue> dictionary in dictionaries)
            {
                foreach (var keyValuePair in dictionary)
                    mergedDictionary[keyValuePair.Key] = keyValuePair.Value;
            }

            return mergedDictionary;
        }
    }
}
