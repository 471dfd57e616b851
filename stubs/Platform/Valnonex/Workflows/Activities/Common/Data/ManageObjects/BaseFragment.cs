// Stand-in for the application platform (workflow activity runtime).
using System.Collections.Generic;
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    /// <summary>The configured attributes of one data definition of an object.</summary>
    public abstract class BaseFragment
    {
        public string DataDefinition { get; set; }
        public IList<BaseAttribute> Attributes { get; set; } = new List<BaseAttribute>();
    }
}
