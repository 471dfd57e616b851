// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>Objects found by a query on a base schema object.</summary>
    public abstract class QueryObjectReference : ObjectReference
    {
        public SchemaObjectDescriptor BaseSchemaObject { get; set; }
        public string Filter { get; set; }
        public ObjectExpression WhereExpression { get; set; }
    }
}
