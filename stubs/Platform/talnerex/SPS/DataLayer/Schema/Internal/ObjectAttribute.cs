// Stand-in for the application platform: one attribute (column) of a schema class.
using System;
using talnerex.SPS.DataLayer.Schema;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    /// <summary>A column of a class table; relation data from SchemaObjectAttribute when the seed has a row.</summary>
    public class ObjectAttribute : IAttribute, ISchemaItem
    {
        public Guid ID { get; set; }
        public string Name { get; set; }
        public AttributeType Type { get; set; }
        public ObjectClass Class { get; set; }
        /// <summary>Name of the target class of a relation attribute (null for plain columns).</summary>
        public string TargetClassName { get; set; }
        /// <summary>Column of the target class a 1:n relation attribute holds (ID unless said otherwise).</summary>
        public string TargetColumn { get; set; }
        /// <summary>Table of an n:m relation (null for 1:n).</summary>
        public string RelationTable { get; set; }
        /// <summary>Column of <see cref="RelationTable"/> holding the target's ID.</summary>
        public string RelationTargetColumn { get; set; }

        public bool IsRelation => TargetClassName != null;

        /// <summary>The same as <see cref="Type"/>.</summary>
        public AttributeType AttributeValueType { get => Type; set => Type = value; }
        public ObjectClass BelongsToSchemaObjectClass => Class;
        private string _displayName;
        /// <summary>The display name; the name when none is set.</summary>
        public string DisplayName { get => _displayName ?? Name; set => _displayName = value; }
        public string CustomDisplayName { get; set; }
        public string CurrentCultureDisplayName => CustomDisplayName ?? DisplayName;
        public string DbColumnName => Name;
        public AttributeAllowNull AllowNull { get; set; } = AttributeAllowNull.Yes;
        public int AttributeLength { get; set; }
        public int Precision { get; set; }
        public int Scale { get; set; }
        public bool AutoNumbering { get; set; }
        public bool IsInternalSchema { get; set; }
        public bool IsVirtual { get; set; }
        public bool IsUsedInTypeAttribute { get; set; }
        public AttributeTimeStamp IsTimeStamp { get; set; }
        public AttributeRelationRole RoleInRelation { get; set; }
        /// <summary>Meta information (SchemaMetaInfo rows with Target 'Attribute', Name 'Class.Attribute').</summary>
        public SchemaMetaInfoCollection MetaInfo { get; } = new SchemaMetaInfoCollection();
        /// <summary>The target class of a relation attribute (null for plain columns).</summary>
        public ObjectClass RelationOtherSide => TargetClassName != null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(TargetClassName, out ObjectClass c) ? c : null;
        /// <summary>The column of the target class the relation points at.</summary>
        public ObjectAttribute RelationAttributeOtherSide => RelationOtherSide != null && RelationOtherSide.AttributeTable.TryGetValue(TargetColumn ?? "ID", out ObjectAttribute a) ? a : null;
        /// <summary>The attribute holding the ID of a virtual relation (none in the stand-in).</summary>
        public ObjectAttribute IDForVirtualRelation => null;
        /// <summary>The relation this attribute is one end of.</summary>
        public ObjectRelation ImplementedRelation => IsRelation ? new ObjectRelation(this) : null;

        /// <summary>A column every class table has (ID, object, time stamp, type membership).</summary>
        public bool IsBasicAttribute => Name == "ID" || Name == "Expression-ObjectID" || Name == "TimeStamp" || (Name?.StartsWith("UsedInType", StringComparison.Ordinal) ?? false);
        /// <summary>A relation attribute is the destination end (it holds the reference).</summary>
        public AttributeRelationSide AttributeRelationSide => IsRelation ? AttributeRelationSide.Destination : AttributeRelationSide.None;
        /// <summary>Meta information ProtectionLevel (a number; none: not protected).</summary>
        public Valnonex.Persistence.Contracts.ProtectionLevel ProtectionLevel =>
            MetaInfo.TryGetValue("ProtectionLevel", out string level) && int.TryParse(level, out int l) ? (Valnonex.Persistence.Contracts.ProtectionLevel)l : Valnonex.Persistence.Contracts.ProtectionLevel.None;
        /// <summary>Meta information DisableHistory.</summary>
        public bool DisableHistory => MetaInfo.TryGetValue("DisableHistory", out string v) && (v == "1" || string.Equals(v, "True", StringComparison.OrdinalIgnoreCase));
        /// <summary>Meta information DefaultValue (null when none).</summary>
        public object DefaultValue => MetaInfo.TryGetValue("DefaultValue", out string v) ? v : null;
        /// <summary>Meta information LanguageDependent (a number; none: not localized).</summary>
        public LanguageDependent LanguageDependent =>
            MetaInfo.TryGetValue("LanguageDependent", out string v) && int.TryParse(v, out int d) ? (LanguageDependent)d : LanguageDependent.NotLocalized;

        public override string ToString() => Name;
    }
}
