// Stand-in for the application platform.
using System.Collections.Generic;
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    /// <summary>A configuration item with its composed data definitions in full.</summary>
    public class SchemaFullConfigurationItem : SchemaConfigurationItem
    {
        public List<SchemaDataDefinition> DataDefinitions { get; set; } = new List<SchemaDataDefinition>();
    }
}
