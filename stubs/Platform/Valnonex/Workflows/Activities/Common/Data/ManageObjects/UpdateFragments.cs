// Stand-in for the application platform (workflow activity runtime).
using System.Collections.Generic;
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    /// <summary>Attribute values to set on the fragments the configuration selects.</summary>
    public class UpdateFragments
    {
        public IList<BaseAttribute> Attributes { get; set; } = new List<BaseAttribute>();
        public UpdateRemoveConfiguration Configuration { get; set; }
    }
}
