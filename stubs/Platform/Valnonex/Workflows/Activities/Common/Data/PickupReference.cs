// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>A pick-list value, fixed or taken from a variable or expression.</summary>
    public abstract class PickupReference : ObjectReference
    {
    }
}
