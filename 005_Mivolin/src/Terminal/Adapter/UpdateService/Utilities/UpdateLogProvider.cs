using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using log4net;
using Mivolin.Common.Utility;
using Mivolin.Common.Settings;


namespace Mivolin.Terminal.Adapter.UpdateService.Utilities
{
    public class UpdateLogProvider : IUpdateLogProvider, ILogProvider
    {
        private readonly ILog _logger;
        private readonly string _logFileLocation;
        private static readonly string EVERYONE_GROUP_SID = "S-1-1-0";

        public UpdateLogProvider()
        {
            _logFileLocation = GetLogFileLocationFromRegistry();
            var logProvider = new LogProvider(_logFileLocation);
            _logger = logProvider.Logger;
        }

        public ILog Logger
        {
            get { return _logger; }
        }

        public string LogFileLocation()
        {
            return _logFileLocation;
        }

        public void MakeLogFileReadableToAll()
        {
            try
            {
                var fileSecurity = File.GetAccessControl(_logFileLocation);
                fileSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(EVERYONE_GROUP_SID), FileSystemRights.FullControl, AccessControlType.Allow));
                File.SetAccessControl(_logFileLocation, fileSecurity);
            }
            catch (Exception e)
            {
                _logger.Info("WARNING: Unable to set permissions on " + _logFileLocation + ". Error class was: " + e.GetType().Name + " and message was: " + e.Message);
            }
        }

        private string GetLogFileLocationFromRegistry()
        {
            var registryEditor = new RegistryEditor();
            return Environment.ExpandEnvironmentVariables(registryEditor.GetRegistryValue(RegistryKeys.UPDATE_SERVICE_LOGGING_FILE_LOCATION));
        }
    }
}
