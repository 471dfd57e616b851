// Stand-in for the application platform: a schedule on chosen weekdays every n weeks.
using System;
using System.Collections.Generic;

namespace talnerex.ServiceManager.Common
{
    public class WeeklyDefinition : ScheduleDefinition
    {
        public int WeeksPeriod { get; set; } = 1;
        public Dictionary<DayOfWeek, bool> WeekDays { get; set; } = new Dictionary<DayOfWeek, bool>();
        public override ScheduleType Type => ScheduleType.Weekly;
        protected override bool Matches(DateTime day) =>
            WeekDays.TryGetValue(day.DayOfWeek, out bool on) && on && (DaysFromStart(day) / 7) % Math.Max(1, WeeksPeriod) == 0;
    }
}
