// Stand-in for the application platform (workflow activity runtime).
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>A reference to one or more objects, resolved when the workflow runs.</summary>
    public abstract class ObjectReference
    {
        public SchemaObjectDescriptor ResultSchemaObject { get; set; }
    }
}
