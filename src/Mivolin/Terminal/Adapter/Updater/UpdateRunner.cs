/*
 * Drives one updater run. It chooses task lists from the first command-line argument. If
 * configuration enables update management, it runs the update-management list with the legacy list
 * as fallback; otherwise it runs the legacy list alone. It then records the run time in the
 * registry and, after a failed /update, uploads the updater logs. The run's outcome is read from
 * Environment.ExitCode, which the task runners set. Collaborators are built in the constructor and
 * can be replaced through write-only properties.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using Microsoft.Win32;
using Mivolin.Common.Settings;
using Mivolin.Common.Utility;
using Mivolin.Integ.Domain.Utilities;
using Mivolin.Terminal.Adapter.Install.Framework;
using Mivolin.Terminal.Adapter.Updater.Tasks;

namespace Mivolin.Terminal.Adapter.Updater
{
    public class UpdateRunner
    {
        private ITaskRunner _taskRunner;
        private IBackupTaskRunner _backupTaskRunner;
        private IMivolinConfigurationProvider _configurationProvider;
        private ILogUploader _logUploader;
        /// <summary>
        /// Starts as NullLogger, and Logger swaps in the real logger on first access.
        /// </summary>
        private ILog _logger = NullLogger.Instance;
        private IRegistryEditor _registryEditor = new RegistryEditor();


        public UpdateRunner()
            : this(null)
        {
        }


        public UpdateRunner(ILogUploader logUploader)
        {
            TaskRunner = new TaskRunner(false, "Mivolin Terminal Adapter - Updater");
            // Reading Logger here creates the real logger during construction and hands it to the
            // backup runner.
            BackupTaskRunner = new BackupTaskRunner(Logger, false, "Mivolin Terminal Adapter - Updater");
            _configurationProvider = IoC.Resolve<IMivolinConfigurationProvider>();
            // A null uploader, as passed by the parameterless constructor, is replaced by a
            // LogUploader built from concrete dependencies.
            if (logUploader == null)
            {
                _logUploader = new LogUploader(new WebRequestHelper(new ConfigProviderImpl(), new Mivolin.Common.Network.RequestFactory()),
                    new LogProvider(), new ConfigProviderImpl(), new FileZipper());
            }
            else
            {
                _logUploader = logUploader;
            }

        }

        public ILog Logger
        {
            get
            {
                // An exact type check, so only a NullLogger is replaced and any other logger is
                // kept.
                if (_logger.GetType() == typeof(NullLogger))
                    _logger = new LogProvider().Logger;
                return _logger;
            }
        }

        public ITaskRunner TaskRunner
        {
            set { _taskRunner = value; }
        }

        public IRegistryEditor RegistryEditor
        {
            set { _registryEditor = value; }
        }

        public ILogUploader LogUploader
        {
            set { _logUploader = value; }
        }

        public IMivolinConfigurationProvider ConfigurationProvider
        {
            set { _configurationProvider = value; }
        }

        public IBackupTaskRunner BackupTaskRunner
        {
            set { _backupTaskRunner = value; }
        }

        public void RunUpdate()
        {
            RunUpdate(new string[] { });
        }

        public void RunUpdate(string[] args)
        {
            Logger.InfoFormat("Updater: Starting update. Arguments = [" + string.Join(", ", args) + "]");

            // With no arguments the operation is empty, which the legacy list treats the same as
            // /update.
            var requestedOperation = args.Length > 0 ? args[0] : "";
            // Both lists are always built. For any other operation the legacy list is empty, but
            // the management list is still complete, because it ignores the operation apart from
            // logging it.
            var updateTasks = GetLegacyUpdateTasks(requestedOperation);
            var updateManagementTasks = GetUpdateManagementTasks(requestedOperation);

            if (_configurationProvider.TtaUpdateManagementEnabled)
            {
                Logger.InfoFormat("Updater: Running update management tasks");
                // The legacy tasks run only if the management tasks leave a nonzero exit code.
                _backupTaskRunner.RunTasks(updateManagementTasks, updateTasks);
            }
            else
            {
                Logger.InfoFormat("Updater: Running legacy update tasks");
                _taskRunner.RunTasks(updateTasks);
            }

            UpdateRunTime();

            Logger.InfoFormat("Updater: Updater Finished, ExitCode: {0}", Environment.ExitCode);

            // Logs are sent only for an explicit /update, not for a run without arguments.
            if (Environment.ExitCode != 0 && requestedOperation == "/update")
            {
                Logger.Info("Sending Updater logs to server");
                try
                {
                    Logger.InfoFormat("Sending Updater logs to server at {0}", _configurationProvider.LogFileUploadUrl);
                    var logFileLocation = Environment.ExpandEnvironmentVariables(_registryEditor.GetRegistryValue(RegistryKeys.UPDATE_SERVICE_LOGGING_FILE_LOCATION));
                    // The folder that gets zipped is the parent directory of the configured
                    // download location.
                    DirectoryInfo logFileFolder = new DirectoryInfo(Path.GetDirectoryName(_configurationProvider.TtaUpdateManagementDownloadLocation));
                    // The result message is only logged, and any exception falls through to the
                    // catch below.
                    string uploadLogsResult = _logUploader.UploadUpdaterLogs(logFileFolder.FullName);
                    Logger.InfoFormat("Send Updater logs with result {0}", uploadLogsResult);
                }
                catch (Exception e)
                {
                    Logger.InfoFormat("Unable to upload Updater logs, exception {0}", e);
                }
            }
        }

        /// <summary>
        /// Tasks run in list order, and the first one that fails or stops ends the run. The admin
        /// and production checks therefore come before the download, and StartInstallerTask runs
        /// only if the update-needed and pending-update checks neither fail nor stop.
        /// </summary>
        private IList<ITask> GetUpdateManagementTasks(string requestedOperation)
        {
            var updateTasks = new List<ITask>();

            Logger.InfoFormat("updater: GetUpdateManagementTasks {0}", requestedOperation);
            updateTasks.Add(IoC.Resolve<ConfirmRunningAsAdminTask>());
            updateTasks.Add(IoC.Resolve<CheckProductionInstallation>());
            updateTasks.Add(IoC.Resolve<ReportTelemetryTask>());
            updateTasks.Add(IoC.Resolve<DownloadTtaUpdateTask>());
            updateTasks.Add(IoC.Resolve<ConfirmUpdateNeededTask>());
            updateTasks.Add(IoC.Resolve<CheckPendingUpdateTask>());
            updateTasks.Add(IoC.Resolve<StartInstallerTask>());
            updateTasks.Add(IoC.Resolve<ReportInstallerSuccessTask>());
            updateTasks.Add(IoC.Resolve<RemoveInstallerTask>());
            return updateTasks;
        }

        private static IList<ITask> GetLegacyUpdateTasks(string requestedOperation)
        {
            IList<ITask> updateTasks = new List<ITask>();

            // VerifyServerConnectivityTask is resolved twice, so connectivity is checked both
            // first and last.
            if (requestedOperation == ""
                || requestedOperation == "/update")
            {
                updateTasks.Add(IoC.Resolve<VerifyServerConnectivityTask>()); 
                updateTasks.Add(IoC.Resolve<ConfirmRunningAsAdminTask>());
                updateTasks.Add(IoC.Resolve<ConfirmUpdateNeededTask>());
                updateTasks.Add(IoC.Resolve<DownloadInstallerTask>());
                updateTasks.Add(IoC.Resolve<StartInstallerTask>());
                updateTasks.Add(IoC.Resolve<VerifyServerConnectivityTask>());
            }
            return updateTasks;
        }

        private void UpdateRunTime()
        {
            try
            {
                // Stores the local time as a string in the current culture's format.
                _registryEditor.SetRegistryValue(RegistryKeys.UPDATE_LAST_RUN_TIME, DateTime.Now.ToString());
            }
            catch (UnauthorizedAccessException ex)
            {
                // Only access denial is caught here; other registry errors propagate out of
                // RunUpdate.
                Logger.InfoFormat("Unable to update key: {0}", ex.Message);
            }
        }

    }
}
