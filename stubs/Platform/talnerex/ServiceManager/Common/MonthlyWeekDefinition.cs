// Stand-in for the application platform: a schedule on the n-th weekday of the month every n months.
using System;

namespace talnerex.ServiceManager.Common
{
    public class MonthlyWeekDefinition : ScheduleDefinition
    {
        public GenericNumber DayNumber { get; set; } = GenericNumber.First;
        public GenericDay ActivationDay { get; set; } = GenericDay.Monday;
        public int MonthPeriod { get; set; } = 1;
        public override ScheduleType Type => ScheduleType.MonthlyByWeek;
        protected override bool Matches(DateTime day) => IsNthWeekday(day, DayNumber, ActivationDay) && MonthsFromStart(day) % Math.Max(1, MonthPeriod) == 0;
    }
}
