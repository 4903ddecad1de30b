/*
 * Names the four reconciliation report kinds; underlying values follow declaration order, so
 * Summary is 0 and Payments is 3.
 */
namespace Mivolin.Common.Settings
{
    public enum ReconciliationReportName
    {
        Summary,
        Detail,
        Claims,
        Payments
    }
}
