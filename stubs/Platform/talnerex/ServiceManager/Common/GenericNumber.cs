// Stand-in for the application platform: which occurrence of a weekday in a month (first to fourth, last).
namespace talnerex.ServiceManager.Common
{
    public enum GenericNumber
    {
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Last = 5
    }
}
