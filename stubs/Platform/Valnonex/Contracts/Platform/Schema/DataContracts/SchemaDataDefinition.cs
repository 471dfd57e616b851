// Stand-in for the application platform.
using System.Collections.Generic;
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    /// <summary>A data definition with its attributes, relations and related definitions.</summary>
    public class SchemaDataDefinition : SchemaEntry
    {
        public string DisplayExpression { get; set; }
        public DataDefinitionType DataDefinitionType { get; set; }
        public List<SchemaAttribute> Attributes { get; set; } = new List<SchemaAttribute>();
        public List<SchemaRelationAttribute> RelationAttributes { get; set; } = new List<SchemaRelationAttribute>();
        public List<SchemaEntryDescriptor> RelatedDataDefinitions { get; set; } = new List<SchemaEntryDescriptor>();
    }

    public enum DataDefinitionType
    {
        Default,
        ConfigItem,
        Fragment
    }
}
