// Stand-in for the application platform: a weekday (values of System.DayOfWeek).
namespace talnerex.ServiceManager.Common
{
    public enum GenericDay
    {
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6
    }
}
