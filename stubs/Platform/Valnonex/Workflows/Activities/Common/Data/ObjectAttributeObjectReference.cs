// Stand-in for the application platform (workflow activity data): an object read through an attribute expression of
// another object, held in a workflow variable.
using System;

namespace Valnonex.Workflows.Activities.Common.Data
{
    public class ObjectAttributeObjectReference : ObjectReference
    {
        public string Expression { get; set; }
        public Type ResultType { get; set; }
        public string ResultVariableName { get; set; }

        public override string ToString() => Expression;
    }
}
