// Stand-in for the application platform: the kinds of recurring schedules.
namespace talnerex.ServiceManager.Common
{
    public enum ScheduleType
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        MonthlyByWeek = 3,
        Yearly = 4,
        YearlyByWeek = 5
    }
}
