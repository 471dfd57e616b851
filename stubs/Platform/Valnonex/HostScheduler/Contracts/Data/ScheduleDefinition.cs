// Stand-in for the application platform (scheduler): when an activation runs; Create gives the definition of a kind.
using System;

namespace Valnonex.HostScheduler.Contracts.Data
{
    [Serializable]
    public abstract class ScheduleDefinition
    {
        public string Name { get; set; }
        public DateTime StartFrom { get; set; }
        public CycleType CycleLimit { get; set; }
        public DateTime EndAfter { get; set; }
        public int MaxCycle { get; set; }

        public abstract ScheduleType Type { get; }

        public static ScheduleDefinition Create(ScheduleType type)
        {
            switch (type)
            {
                case ScheduleType.ByTime: return new ByTimeDefinition();
                case ScheduleType.Daily: return new DailyDefinition();
                case ScheduleType.Weekly: return new WeeklyDefinition();
                case ScheduleType.MonthlyDay: return new MonthlyDayDefinition();
                case ScheduleType.MonthlyWeek: return new MonthlyWeekDefinition();
                case ScheduleType.YearlyDay: return new YearlyDayDefinition();
                case ScheduleType.YearlyWeek: return new YearlyWeekDefinition();
                default: return new OnceDefinition();
            }
        }
    }
}
