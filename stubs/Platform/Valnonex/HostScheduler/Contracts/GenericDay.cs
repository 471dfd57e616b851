// Stand-in for the application platform (scheduler): a weekday of a monthly or yearly schedule.
namespace Valnonex.HostScheduler.Contracts
{
    public enum GenericDay
    {
        Monday = 0,
        Tuesday = 1,
        Wednesday = 2,
        Thursday = 3,
        Friday = 4,
        Saturday = 5,
        Sunday = 6
    }
}
