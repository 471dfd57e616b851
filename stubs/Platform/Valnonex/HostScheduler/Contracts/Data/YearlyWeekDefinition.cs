// Stand-in for the application platform (scheduler): a schedule of kind YearlyWeek.
using System;

namespace Valnonex.HostScheduler.Contracts.Data
{
    [Serializable]
    public class YearlyWeekDefinition : ScheduleDefinition
    {
        public override ScheduleType Type => ScheduleType.YearlyWeek;

        public GenericNumber DayNumber { get; set; }
        public GenericDay ActivationDay { get; set; }
        public int NumberOfMonth { get; set; }
    }
}
