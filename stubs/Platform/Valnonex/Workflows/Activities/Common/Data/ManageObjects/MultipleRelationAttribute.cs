// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    /// <summary>A multi-valued relation: objects to add and a rule for what to remove.</summary>
    public class MultipleRelationAttribute : BaseAttribute
    {
        public AddRelation Add { get; set; }
        public UpdateRemoveConfiguration Remove { get; set; }
    }
}
