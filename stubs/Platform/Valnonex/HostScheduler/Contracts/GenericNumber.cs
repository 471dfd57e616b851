// Stand-in for the application platform (scheduler): which occurrence of a weekday in a month.
namespace Valnonex.HostScheduler.Contracts
{
    public enum GenericNumber
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
        Last = 4
    }
}
