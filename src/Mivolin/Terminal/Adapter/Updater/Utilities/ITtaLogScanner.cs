/*
 * Declares one operation that returns a POSInformation object; implementations decide where it
 * comes from.
 */
using Mivolin.Integ.Domain;

namespace Mivolin.Terminal.Adapter.Updater.Utilities
{
    public interface ITtaLogScanner
    {
        POSInformation ScrapeMostRecentPosInformation();
    }

}
