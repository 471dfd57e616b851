// Stand-in for the application platform: a schedule on the n-th weekday of a month every year.
using System;

namespace talnerex.ServiceManager.Common
{
    public class YearlyWeekDefinition : ScheduleDefinition
    {
        public GenericNumber DayNumber { get; set; } = GenericNumber.First;
        public GenericDay ActivationDay { get; set; } = GenericDay.Monday;
        public int NumberOfMonth { get; set; } = 1;
        public override ScheduleType Type => ScheduleType.YearlyByWeek;
        protected override bool Matches(DateTime day) => day.Month == NumberOfMonth && IsNthWeekday(day, DayNumber, ActivationDay);
    }
}
