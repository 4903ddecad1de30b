/*
 * Builds a log4net logger whose file path comes from the registry. The constructor reads the
 * location, expands environment variables in it, creates a LogProvider for that path and caches
 * its logger. Making the file readable is delegated to that LogProvider.
 */
using System;
using log4net;
using Mivolin.Common.Utility;
using Mivolin.Common.Settings;


namespace Mivolin.Terminal.Adapter.UpdateService.Utilities
{
    public class UpdateLogProvider : IUpdateLogProvider, ILogProvider
    {
        private readonly ILog _logger;
        private readonly string _logFileLocation;
        private readonly LogProvider _logProvider;

        public UpdateLogProvider()
        {
            _logFileLocation = GetLogFileLocationFromRegistry();
            _logProvider = new LogProvider(_logFileLocation);
            _logger = _logProvider.Logger;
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
            _logProvider.MakeLogFileReadableToAll();
        }

        private string GetLogFileLocationFromRegistry()
        {
            var registryEditor = new RegistryEditor();
            // Variables written as %NAME% are replaced with their values before the path is used.
            return Environment.ExpandEnvironmentVariables(registryEditor.GetRegistryValue(RegistryKeys.UPDATE_SERVICE_LOGGING_FILE_LOCATION));
        }
    }
}
