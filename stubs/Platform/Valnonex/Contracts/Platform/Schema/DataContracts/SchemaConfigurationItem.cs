// Stand-in for the application platform.
using System.Collections.Generic;
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    /// <summary>A configuration item class and the data definitions composing it.</summary>
    public class SchemaConfigurationItem : SchemaEntry
    {
        public string DisplayExpression { get; set; }
        public List<SchemaComposition> Composition { get; set; } = new List<SchemaComposition>();
    }
}
