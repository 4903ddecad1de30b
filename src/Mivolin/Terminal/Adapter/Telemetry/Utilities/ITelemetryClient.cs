/*
 * Contract for sending one telemetry record given as name-to-value pairs.
 */
using System.Collections.Generic;

namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public interface ITelemetryClient
    {
        void Send(Dictionary<string, object> telemetry);
    }
}
