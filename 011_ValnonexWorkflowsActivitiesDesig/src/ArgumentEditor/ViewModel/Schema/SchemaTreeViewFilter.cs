using System.Collections.Generic;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Schema
{
    /// <summary>
    /// Controls which groups of child nodes a schema tree shows and which definitions are
    /// selectable.
    /// </summary>
    public class SchemaTreeViewFilter
    {
        public SchemaTreeViewFilter()
        {
            TargetSchemaDataDefinitions = new List<string>();
        }

        public bool HideAttributes { get; set; }

        public bool HideRelatons { get; set; }

        public bool ShowRelatedDataDefinitions { get; set; }

        public bool HideDisplayExpression { get; set; }

        /// <summary>
        /// Null means no ID or expression-ObjectID suffix is added and no ID node is shown.
        /// </summary>
        public SchemaObjectType? TargetObjectType { get; set; }

        /// <summary>
        /// Gets the names of the data definitions, for which object or collection (depending on TargetObjectType) should be selectable (e.g. ID attribute for Object)
        /// </summary>
        public List<string> TargetSchemaDataDefinitions { get; private set; }
    }
}
