// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    /// <summary>Which fragments to remove.</summary>
    public class RemoveFragments
    {
        public UpdateRemoveConfiguration Configuration { get; set; }
    }
}
