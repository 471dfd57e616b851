// Stand-in for the application platform (scheduler): a schedule of kind YearlyDay.
using System;

namespace Valnonex.HostScheduler.Contracts.Data
{
    [Serializable]
    public class YearlyDayDefinition : ScheduleDefinition
    {
        public override ScheduleType Type => ScheduleType.YearlyDay;

        public int DayOfMonth { get; set; }
        public int NumberOfMonth { get; set; }
    }
}
