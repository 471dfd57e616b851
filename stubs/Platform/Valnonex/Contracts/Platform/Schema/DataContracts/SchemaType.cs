// Stand-in for the application platform.
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    public enum SchemaType
    {
        Unknown,
        Class,
        ConfigurationItem,
        ConfigurationItemClass,
        DD,
        DataDefinition,
        DataRelation,
        FilterQuery,
        Fragment,
        InventoryInfoType,
        ObjectType,
        Relation,
        RelationDefinition,
        Relationship,
        StoredQuery,
        Type,
    }
}
