// Stand-in for the application platform (scheduler): a schedule of kind Daily.
using System;

namespace Valnonex.HostScheduler.Contracts.Data
{
    [Serializable]
    public class DailyDefinition : ScheduleDefinition
    {
        public override ScheduleType Type => ScheduleType.Daily;

        public int DaysPeriod { get; set; }
    }
}
