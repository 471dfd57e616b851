// Stand-in for the application platform: a schema class (one table of fragments).
using System;
using System.Collections.Generic;
using talnerex.SPS.DataLayer.Schema;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    /// <summary>A class of the schema (row of SchemaObjectClass; its data in the table of the same name).</summary>
    public class ObjectClass : BasicSchemaPublicClass, IDataDefinition, ISchemaItem
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string InternalName => Name;
        public string CurrentCultureDisplayName => DisplayName ?? Name;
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

        /// <summary>Meta information ProtectionLevel (a number; none: not protected).</summary>
        public Valnonex.Persistence.Contracts.ProtectionLevel ProtectionLevel =>
            MetaInfo.TryGetValue("ProtectionLevel", out string level) && int.TryParse(level, out int l) ? (Valnonex.Persistence.Contracts.ProtectionLevel)l : Valnonex.Persistence.Contracts.ProtectionLevel.None;
        /// <summary>Meta information Description.</summary>
        public string CurrentCultureDescription => MetaInfo.TryGetValue("Description", out string v) ? v : null;
        public IEnumerable<ObjectAttribute> RelatedAttributesTable =>
            System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where(System.Linq.Enumerable.SelectMany(SPSDataEngineSchemaReader.ObjectClasses, c => c.AttributeTable),
                a => a.IsRelation && string.Equals(a.TargetClassName, Name, StringComparison.OrdinalIgnoreCase)));
        /// <summary>True for a class that is part of an object type (its rows belong to objects of the type).</summary>
        public bool IsTypeClass => UsedInTypes.Count > 0;
        /// <summary>The type whose main class this is (null when none).</summary>
        public ObjectType DefinedConfigurationItem => System.Linq.Enumerable.FirstOrDefault(SPSDataEngineSchemaReader.ObjectTypes, t => t.BaseDataDefinition == this);
        /// <summary>The column holding the object of the type a row belongs to (UsedInType + type name).</summary>
        public string GetUsedInTypeColumnName(IConfigurationItem type) => "UsedInType" + type.Name;
        /// <summary>Meta information DisableHistory.</summary>
        public bool DisableHistory => MetaInfo.TryGetValue("DisableHistory", out string v) && (v == "1" || string.Equals(v, "True", StringComparison.OrdinalIgnoreCase));

        public override string ToString() => Name;
    }
}
