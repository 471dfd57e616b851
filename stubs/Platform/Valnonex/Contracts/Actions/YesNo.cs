// Stand-in for the application platform: the yes/no value of activity arguments.
namespace Valnonex.Contracts.Actions
{
    public enum YesNo
    {
        No = 0,
        Yes = 1
    }
}
