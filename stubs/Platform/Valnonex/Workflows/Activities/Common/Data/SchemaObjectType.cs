// Stand-in for the application platform.
namespace Valnonex.Workflows.Activities.Common.Data
{
    public enum SchemaObjectType
    {
        Unknown,
        Attribute,
        BusinessType,
        Category,
        Class,
        ClassType,
        ComputerFragment,
        ConfigurationItem,
        DataDefinition,
        DataSource,
        EntryObject,
        Fragment,
        Link,
        Lookup,
        Object,
        ObjectClass,
        ObjectRelation,
        ObjectType,
        Relation,
        ReleatedData,
        Schema,
        SchemaType,
        Table,
        View,
        Type = ObjectType,
        EntityType = ObjectType,
        EntityClass = Class,
        Pickup = Lookup,
    }
}
