// Stand-in for the application platform (workflow activity runtime).
using System.Collections.Generic;
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    public class AddRelation
    {
        public List<ObjectReference> RelatedObjects { get; set; } = new List<ObjectReference>();
    }
}
