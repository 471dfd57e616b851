// Stand-in for the application platform.
using System;
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    /// <summary>Base of the schema entries.</summary>
    public class SchemaEntry
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
    }
}
