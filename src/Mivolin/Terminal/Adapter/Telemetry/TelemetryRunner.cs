/*
 * Runs one telemetry pass: it asks the loader for the collected data dictionary and hands it to
 * the client to send, logging each stage. Its Logger starts as NullLogger and is replaced by a
 * LogProvider logger on first use.
 */
using System;
using System.Collections.Generic;
using log4net;
using Mivolin.Common.Utility;
using Mivolin.Terminal.Adapter.Telemetry.Utilities;


namespace Mivolin.Terminal.Adapter.Telemetry
{
    public class TelemetryRunner
    {
        private ITelemetryClient _telemetryClient;
        private readonly ITelemetryLoader _telemetryLoader;
        private log4net.ILog _logger;
        public log4net.ILog Logger
        {
            get
            {
                if (_logger.GetType() == typeof (NullLogger))
                    _logger = new LogProvider().Logger;
                return _logger;
            }
        }

        public TelemetryRunner(ITelemetryClient telemetryClient, ITelemetryLoader telemetryLoader)
        {
            _telemetryClient = telemetryClient;
            _telemetryLoader = telemetryLoader;
            _logger = NullLogger.Instance;
        }

        public void RunTelemetry()
        {
            Logger.Info("Telemetry: Starting telemetry.");
            Logger.Info("Telemetry: Collecting telemetry data.");
            // The loader logs and rethrows collection failures, so such an error leaves this
            // method and Send is never called.
            Dictionary<string, Object> telemetryData = _telemetryLoader.GetTelemetryDataAsPostData();
            Logger.Info("Telemetry: Sending telemetry data.");

            // The client logs its own send failures and does not throw them, so the final message
            // is logged even after a failed send.
            _telemetryClient.Send(telemetryData);
            Logger.Info("Telemetry: Finished telemetry.");
        }
    }
}
