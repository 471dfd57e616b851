// Stand-in for the application platform: a schema object type (a set of classes).
using System;
using System.Collections.Generic;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    /// <summary>An object type of the schema (row of SchemaObjectType; its objects in the table of the same name).</summary>
    public class ObjectType
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        /// <summary>The main class of the type (SchemaObjectType.BaseClass).</summary>
        public ObjectClass BaseDataDefinition { get; set; }
        /// <summary>The classes the type is made of (SchemaObjectTypeClass).</summary>
        public List<ObjectClass> RelatedClasses { get; } = new List<ObjectClass>();
        /// <summary>Meta information (SchemaMetaInfo rows with Target 'Type').</summary>
        public Dictionary<string, string> MetaInfo { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public override string ToString() => Name;
    }
}
