// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    /// <summary>A data definition with many fragments: which to add, update and remove.</summary>
    public class MultiFragment : BaseFragment
    {
        public AddFragments AddFragments { get; set; }
        public UpdateFragments UpdateFragments { get; set; }
        public RemoveFragments RemoveFragments { get; set; }
    }
}
