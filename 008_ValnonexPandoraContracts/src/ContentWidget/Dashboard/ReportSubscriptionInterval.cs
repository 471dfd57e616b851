/*
 * Integer codes for how often a report subscription recurs, held in the Recurrence value of report
 * subscription data.
 */
namespace Valnonex.Pandora.Contracts.ContentWidget.Dashboard
{
    /// <summary>
    /// The values of <see cref="ReportSubscriptionData.Recurrence"/>.
    /// </summary>
    public static class ReportSubscriptionInterval
    {
        public const int Daily = 0;

        public const int Weekly = 1;

        public const int BiWeekly = 2;

        public const int Monthly = 3;
    }
}
