// Stand-in for the application platform.
using System;
using System.Collections.Generic;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>A schema class (one table of a type) with its attributes and relations.</summary>
    public class ObjectClassSchema : SchemaObject
    {
        public string Name { get; set; }
    
        public string Title { get; set; }

        public ClassType ClassType { get; set; }

        public bool EnableHistory { get; set; }

        public List<AttributeSchema> Attributes { get; set; } = new List<AttributeSchema>();

        /// <summary>True for a pickup (value list) class.</summary>
        public bool? IsPickup => ClassType == ClassType.Pickup;

        /// <summary>The names of the object types the class is part of.</summary>
        public string[] UsedInTypes { get; set; }

        public List<RelationSchema> Relations { get; set; } = new List<RelationSchema>();

        public override void AcceptVisitor(ISchemaObjectVisitor visitor) => visitor.VisitObjectClassSchema(this);
    }
}
