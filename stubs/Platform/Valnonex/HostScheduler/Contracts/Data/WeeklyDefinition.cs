// Stand-in for the application platform (scheduler): a schedule of kind Weekly (every WeeksPeriod weeks on the days set).
using System;
using System.Collections.Generic;

namespace Valnonex.HostScheduler.Contracts.Data
{
    [Serializable]
    public class WeeklyDefinition : ScheduleDefinition
    {
        public override ScheduleType Type => ScheduleType.Weekly;

        public int WeeksPeriod { get; set; }

        public Dictionary<DayOfWeek, bool> WeekDays { get; } = new Dictionary<DayOfWeek, bool>();
    }
}
