/*
 * Record structs reporting a subscription limit with weekly and monthly counts. They compare by
 * value, but the CurrentWeekly array compares by reference.
 */
using System.ComponentModel;

namespace Valnonex.Pandora.Contracts.ContentWidget.Dashboard
{
    public record struct SubscriptionLimitInfo
    {
        /// <summary>
        /// DefaultValue(-1) is only metadata, so a new struct still holds 0 here.
        /// </summary>
        [DefaultValue(-1)] public int Limit { get; set; }

        public WeekSubscriptionInfo[] CurrentWeekly { get; set; }

        public int CurrentMonthly { get; set; }
    }

    public record struct WeekSubscriptionInfo
    {
        [DefaultValue(-1)] public int DayNumber { get; set; }

        [DefaultValue(-1)] public int SubscriptionsCount { get; set; }

        public FrequencyPattern FrequencyPattern { get; set; }
    }
}
