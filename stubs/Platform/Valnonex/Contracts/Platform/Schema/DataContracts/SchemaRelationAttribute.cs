// Stand-in for the application platform.
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    /// <summary>A relation attribute of a data definition and the definition it points to.</summary>
    public class SchemaRelationAttribute : SchemaAttribute
    {
        public SchemaEntryDescriptor Target { get; set; }
        public bool MultiCardinality { get; set; }
        public bool MultiCardinalityInRelation { get; set; }
    }
}
