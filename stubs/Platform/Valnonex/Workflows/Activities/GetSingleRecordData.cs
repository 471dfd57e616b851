// Stand-in for the application platform (workflow activity runtime): reads one record's attributes into variables
// (WF4 type: compiles here, does not run on Mono).
using System.Activities;
using System.Collections.Generic;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities
{
    public class GetSingleRecordData : ActivityBase
    {
        public string SchemaObjectName { get; set; }

        public bool IgnoreMissingRecord { get; set; }

        public ObjectExpression WhereExpression { get; set; }

        public List<ObjectAttributeReference> ObjectAttributeReferences { get; } = new List<ObjectAttributeReference>();

        /// <summary>The output arguments keyed by the attribute expression they read.</summary>
        public IDictionary<string, OutArgument> Outputs { get; } = new Dictionary<string, OutArgument>();
    }
}
