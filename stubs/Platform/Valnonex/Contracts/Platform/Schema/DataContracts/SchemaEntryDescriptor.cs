// Stand-in for the application platform.
using System;
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    /// <summary>Short description of a schema entry (data definition, class, type...).</summary>
    public class SchemaEntryDescriptor
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string DisplayExpression { get; set; }
        public SchemaType SchemaType { get; set; }

        public override string ToString() => DisplayName ?? Name;
    }
}
