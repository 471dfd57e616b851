// Stand-in for the application platform (workflow activity runtime).
using System.Collections.Generic;
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    /// <summary>The fragments to create or update on an object.</summary>
    public class ObjectConfiguration
    {
        public List<BaseFragment> Fragments { get; set; } = new List<BaseFragment>();
    }
}
