/*
 * Gathers telemetry into the same dictionary type that ITelemetryClient.Send takes.
 */
using System.Collections.Generic;

namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public interface ITelemetryLoader
    {
        Dictionary<string, object> GetTelemetryDataAsPostData();
    }
}
