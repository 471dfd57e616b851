// Stand-in for the application platform: a three-state flag of activity arguments (not set, false, true).
namespace Valnonex.Contracts.Actions
{
    public enum UndefinedBool
    {
        Undefined = 0,
        False = 1,
        True = 2
    }
}
