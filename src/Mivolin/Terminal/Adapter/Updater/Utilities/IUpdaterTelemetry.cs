/*
 * Exposes telemetry as name-value collections in two shapes, one for HTTP headers and one for POST
 * form data.
 */
using System.Collections.Specialized;

namespace Mivolin.Terminal.Adapter.Updater.Utilities
{
    public interface IUpdaterTelemetry
    {
        NameValueCollection GetTelemetryDataAsHttpHeaders();
        NameValueCollection GetTelemetryDataAsPostData();
    }
}
