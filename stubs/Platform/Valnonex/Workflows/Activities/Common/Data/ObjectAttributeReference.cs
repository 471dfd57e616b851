// Stand-in for the application platform (workflow activity runtime).
using System;
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>An attribute expression of a schema object whose value is written to a variable.</summary>
    public class ObjectAttributeReference
    {
        public SchemaObjectDescriptor SchemaObject { get; set; }
        public string Expression { get; set; }
        public Type ResultType { get; set; }
        public string ResultVariableName { get; set; }

        public override string ToString() => Expression;
    }
}
