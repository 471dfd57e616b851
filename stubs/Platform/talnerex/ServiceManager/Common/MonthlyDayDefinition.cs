// Stand-in for the application platform: a schedule on a day of the month every n months.
using System;

namespace talnerex.ServiceManager.Common
{
    public class MonthlyDayDefinition : ScheduleDefinition
    {
        public int DayOfMonth { get; set; } = 1;
        public int MonthPeriod { get; set; } = 1;
        public override ScheduleType Type => ScheduleType.Monthly;
        protected override bool Matches(DateTime day) => day.Day == DayOfMonth && MonthsFromStart(day) % Math.Max(1, MonthPeriod) == 0;
    }
}
