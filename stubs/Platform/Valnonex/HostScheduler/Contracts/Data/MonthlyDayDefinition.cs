// Stand-in for the application platform (scheduler): a schedule of kind MonthlyDay.
using System;

namespace Valnonex.HostScheduler.Contracts.Data
{
    [Serializable]
    public class MonthlyDayDefinition : ScheduleDefinition
    {
        public override ScheduleType Type => ScheduleType.MonthlyDay;

        public int MonthPeriod { get; set; }
        public int DayOfMonth { get; set; }
    }
}
