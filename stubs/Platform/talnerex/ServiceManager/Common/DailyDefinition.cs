// Stand-in for the application platform: a schedule every n days.
using System;

namespace talnerex.ServiceManager.Common
{
    public class DailyDefinition : ScheduleDefinition
    {
        public int DaysPeriod { get; set; } = 1;
        public override ScheduleType Type => ScheduleType.Daily;
        protected override bool Matches(DateTime day) => DaysFromStart(day) % Math.Max(1, DaysPeriod) == 0;
    }
}
