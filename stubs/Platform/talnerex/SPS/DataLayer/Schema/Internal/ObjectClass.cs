// Stand-in for the application platform: a schema class (one table of fragments).
using System;
using System.Collections.Generic;
using talnerex.SPS.DataLayer.Schema;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    /// <summary>A class of the schema (row of SchemaObjectClass; its data in the table of the same name).</summary>
    public class ObjectClass : BasicSchemaPublicClass, IDataDefinition
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string InternalName => Name;
        /// <summary>The table holding the class data (named after the class).</summary>
        public string MainTableName => Name;
        public ObjectClassType ClassType { get; set; }
        /// <summary>The attributes: the columns of the class table.</summary>
        public SchemaItemCollection<ObjectAttribute> AttributeTable { get; } = new SchemaItemCollection<ObjectAttribute>();
        /// <summary>Meta information (SchemaMetaInfo rows with Target 'Class').</summary>
        public SchemaMetaInfoCollection MetaInfo { get; } = new SchemaMetaInfoCollection();
        /// <summary>The object types this class is part of.</summary>
        public List<ObjectType> UsedInTypes { get; } = new List<ObjectType>();

        public string CustomDisplayName { get; set; }
        /// <summary>The types the class is part of (the same as <see cref="UsedInTypes"/>).</summary>
        public List<ObjectType> UsedInTypeTable => UsedInTypes;
        /// <summary>True when the class holds several fragments per object (meta information Multiple = True).</summary>
        public bool IsUsedMultipleInAnyType => MetaInfo.TryGetValue("Multiple", out string multiple) && string.Equals(multiple, "True", StringComparison.OrdinalIgnoreCase);

        public override string ToString() => Name;
    }
}
