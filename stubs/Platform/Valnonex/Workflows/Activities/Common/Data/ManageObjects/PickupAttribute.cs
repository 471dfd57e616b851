// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    /// <summary>An attribute set from a pick-list value.</summary>
    public class PickupAttribute : BaseAttribute
    {
        public PickupReference ObjectReference { get; set; }
    }
}
