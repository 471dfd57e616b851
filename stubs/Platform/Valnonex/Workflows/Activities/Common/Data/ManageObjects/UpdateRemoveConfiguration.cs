// Stand-in for the application platform (workflow activity runtime).
using System.Collections.Generic;
namespace Valnonex.Workflows.Activities.Common.Data.ManageObjects
{
    /// <summary>Selects objects or fragments: all of them, those matching a filter, or those referenced.</summary>
    public class UpdateRemoveConfiguration
    {
        public bool AllObjects { get; set; }
        public ObjectExpression Filter { get; set; }
        public IEnumerable<ObjectReference> ReferencedObjects { get; set; }
    }
}
