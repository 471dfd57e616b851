// Stand-in for the application platform: a class of a type with its cardinality in the type.
namespace Valnonex.Persistence.Contracts
{
    public class RelatedClassInfo : SchemaObjectInfo
    {
        public Cardinality Cardinality { get; set; }

        public ClassType ClassType { get; set; }
    }
}
