/*
 * File extensions, without a dot, for the two report formats.
 */
namespace Mivolin.Common.Settings
{
    public class ReconciliationReportFormats
    {
        public static readonly string TEXT = "txt";
        public static readonly string XML = "xml";
    }
}
