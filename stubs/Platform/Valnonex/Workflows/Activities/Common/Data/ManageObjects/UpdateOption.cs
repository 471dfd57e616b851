// Stand-in for the application platform.
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    public enum UpdateOption
    {
        None,
        NoUpdate,
        AllFragments,
        AllFragmentsButton,
        ByFilterExpression,
        ByObjectReferences,
    }
}
