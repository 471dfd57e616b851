// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    /// <summary>An attribute set from one value (static, variable or expression).</summary>
    public class SingleAttribute : BaseAttribute
    {
        public ObjectReference ObjectReference { get; set; }
    }
}
