// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>A schema attribute (column) of a class.</summary>
    public class AttributeSchema : SchemaObject
    {
        public string Name { get; set; }
    
        public string Title { get; set; }

        public DataType Datatype { get; set; }

        public int Length { get; set; }

        public int Scale { get; set; }

        public int Precision { get; set; }

        public bool AllowNull { get; set; }

        public string DefaultValue { get; set; }

        public bool LanguageDependent { get; set; }

        public bool ContainsHtml { get; set; }

        public bool EnableHistory { get; set; }

        /// <summary>True for a reference to a pickup (value list) class.</summary>
        public bool IsPickup { get; set; }

        public SchemaObjectInfo PickupClass { get; set; }

        /// <summary>The column of the pickup class a pickup reference holds.</summary>
        public string PickupValueDbColumnName { get; set; }

        public override void AcceptVisitor(ISchemaObjectVisitor visitor) => visitor.VisitAttributeSchema(this);
    }
}
