using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Mivolin.Common.Settings;

namespace Mivolin.Common.Utility
{
    /// <summary>
    /// A log4net logger writing to one file. Each file gets its own logger, named by its path, so
    /// several providers in one process can write to different files. Lines read
    /// "&lt;date&gt; [&lt;thread&gt;] &lt;level&gt; - &lt;message&gt;".
    /// </summary>
    public class LogProvider : ILogProvider
    {
        private static readonly string EVERYONE_GROUP_SID = "S-1-1-0";
        private static readonly object ConfigureLock = new object();

        private readonly string _logFileLocation;
        private readonly ILog _logger;

        /// <summary>
        /// Logs to the file named by the registry's Log.File value.
        /// </summary>
        public LogProvider()
            : this(Environment.ExpandEnvironmentVariables(new RegistryEditor().GetRegistryValue(RegistryKeys.LOGGING_FILE_LOCATION)))
        {
        }

        public LogProvider(string logFileLocation)
        {
            _logFileLocation = logFileLocation;

            var repository = (Hierarchy)LogManager.GetRepository(typeof(LogProvider).Assembly);
            var logger = (Logger)repository.GetLogger(logFileLocation);
            lock (ConfigureLock)
            {
                if (logger.Appenders.Count == 0)
                {
                    var layout = new PatternLayout("%date [%thread] %-5level - %message%newline");
                    layout.ActivateOptions();
                    var appender = new RollingFileAppender
                    {
                        File = logFileLocation,
                        AppendToFile = true,
                        RollingStyle = RollingFileAppender.RollingMode.Size,
                        MaxSizeRollBackups = 5,
                        MaximumFileSize = "5MB",
                        LockingModel = new FileAppender.MinimalLock(),
                        Layout = layout
                    };
                    appender.ActivateOptions();
                    logger.AddAppender(appender);
                    logger.Additivity = false;
                    logger.Level = Level.All;
                    repository.Configured = true;
                }
            }
            _logger = LogManager.GetLogger(typeof(LogProvider).Assembly, logFileLocation);
        }

        public ILog Logger
        {
            get { return _logger; }
        }

        public string LogFileLocation()
        {
            return _logFileLocation;
        }

        /// <summary>
        /// Lets every user read the log; a failure is logged as a warning and not thrown.
        /// </summary>
        public void MakeLogFileReadableToAll()
        {
            try
            {
                var fileSecurity = File.GetAccessControl(_logFileLocation);
                fileSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(EVERYONE_GROUP_SID), FileSystemRights.Read, AccessControlType.Allow));
                File.SetAccessControl(_logFileLocation, fileSecurity);
            }
            catch (Exception e)
            {
                _logger.Info("WARNING: Unable to set permissions on " + _logFileLocation + ". Error class was: " + e.GetType().Name + " and message was: " + e.Message);
            }
        }
    }
}
