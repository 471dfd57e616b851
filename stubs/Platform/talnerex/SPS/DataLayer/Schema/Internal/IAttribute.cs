// Stand-in for the application platform: an attribute of a schema class.
using System;
using Valnonex.Persistence.Contracts;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public interface IAttribute
    {
        Guid ID { get; }
        string Name { get; }
        string DbColumnName { get; }
        AttributeType AttributeValueType { get; }
        AttributeRelationSide AttributeRelationSide { get; }
        bool IsUsedInTypeAttribute { get; }
        ObjectClass BelongsToSchemaObjectClass { get; }
        ObjectClass RelationOtherSide { get; }
        ObjectAttribute RelationAttributeOtherSide { get; }
        ObjectAttribute IDForVirtualRelation { get; }
        ObjectRelation ImplementedRelation { get; }
        ProtectionLevel ProtectionLevel { get; }
        bool DisableHistory { get; }
        AttributeAllowNull AllowNull { get; }
        object DefaultValue { get; }
        int AttributeLength { get; }
        int Precision { get; }
        int Scale { get; }
        LanguageDependent LanguageDependent { get; }
        SchemaMetaInfoCollection MetaInfo { get; }
    }
}
