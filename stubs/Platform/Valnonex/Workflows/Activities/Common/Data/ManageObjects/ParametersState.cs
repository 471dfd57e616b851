// Stand-in for the application platform (workflow activity runtime): how far an activity's parameters were prepared.
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    public enum ParametersState
    {
        None = 0,
        ParsingComplete = 1
    }
}
