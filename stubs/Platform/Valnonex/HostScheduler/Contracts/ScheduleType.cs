// Stand-in for the application platform (scheduler): the kind of a schedule.
namespace Valnonex.HostScheduler.Contracts
{
    public enum ScheduleType
    {
        Once = 0,
        ByTime = 1,
        Daily = 2,
        Weekly = 3,
        MonthlyDay = 4,
        MonthlyWeek = 5,
        YearlyDay = 6,
        YearlyWeek = 7
    }
}
