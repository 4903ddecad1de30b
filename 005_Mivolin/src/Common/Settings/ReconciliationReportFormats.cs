namespace Mivolin.Common.Settings
{
    public class ReconciliationReportFormats
    {
        public static readonly string TEXT = "txt";
        public static readonly string XML = "xml";
    }
}
