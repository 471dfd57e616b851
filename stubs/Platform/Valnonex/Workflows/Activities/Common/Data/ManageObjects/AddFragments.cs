// Stand-in for the application platform (workflow activity runtime).
using System.Collections.Generic;
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    /// <summary>Fragments to add, each a set of attribute values.</summary>
    public class AddFragments
    {
        public List<SingleFragment> Items { get; set; } = new List<SingleFragment>();
    }
}
