// Stand-in for the application platform: the kind of a schema object.
namespace Valnonex.Persistence.Contracts
{
    public enum SchemaType
    {
        Unknown = 0,
        Type,
        Class,
        Attribute,
        Relation,
        EnumerationType,
        CompositeReferenceType,
    }
}
