// Stand-in for the application platform (scheduler): a schedule of kind MonthlyWeek.
using System;

namespace Valnonex.HostScheduler.Contracts.Data
{
    [Serializable]
    public class MonthlyWeekDefinition : ScheduleDefinition
    {
        public override ScheduleType Type => ScheduleType.MonthlyWeek;

        public int MonthPeriod { get; set; }
        public GenericNumber DayNumber { get; set; }
        public GenericDay ActivationDay { get; set; }
    }
}
