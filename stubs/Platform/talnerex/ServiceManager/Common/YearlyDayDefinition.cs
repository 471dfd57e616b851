// Stand-in for the application platform: a schedule on a day of a month every year.
using System;

namespace talnerex.ServiceManager.Common
{
    public class YearlyDayDefinition : ScheduleDefinition
    {
        public int NumberOfMonth { get; set; } = 1;
        public int DayOfMonth { get; set; } = 1;
        public override ScheduleType Type => ScheduleType.Yearly;
        protected override bool Matches(DateTime day) => day.Month == NumberOfMonth && day.Day == DayOfMonth;
    }
}
