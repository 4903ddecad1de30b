/*
 * Contract that returns the most recent POS information, found by scanning logs, as a
 * POSInformation.
 */
using Mivolin.Integ.Domain;

namespace Mivolin.Terminal.Adapter.Telemetry.Utilities
{
    public interface ITtaLogScanner
    {
        POSInformation ScrapeMostRecentPosInformation();
    }
}
