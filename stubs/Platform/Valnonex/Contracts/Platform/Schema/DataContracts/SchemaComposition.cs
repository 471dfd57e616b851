// Stand-in for the application platform.
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    /// <summary>A data definition that makes up part of a configuration item.</summary>
    public class SchemaComposition
    {
        public SchemaEntryDescriptor RelatedDataDefinition { get; set; }
        public SchemaCompositionCardinality Cardinality { get; set; }
    }

    public enum SchemaCompositionCardinality
    {
        OneToOne,
        ManyToOne,
        Many
    }
}
