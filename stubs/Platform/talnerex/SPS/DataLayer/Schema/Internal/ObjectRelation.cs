// Stand-in for the application platform: a relation between two classes, from the relation attribute that holds it.
namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public class ObjectRelation
    {
        public ObjectRelation(ObjectAttribute attribute)
        {
            LeftAttribute = attribute;
            RightAttribute = attribute.RelationAttributeOtherSide;
        }

        public string Name => LeftAttribute.Class?.Name + "." + LeftAttribute.Name;
        /// <summary>The relation attribute (the end that holds the relation).</summary>
        public ObjectAttribute LeftAttribute { get; }
        /// <summary>The target class's column the relation points at.</summary>
        public ObjectAttribute RightAttribute { get; }
        /// <summary>n:m when the relation is stored in its own table, else n:1.</summary>
        public ObjectRelationType RelationClass => LeftAttribute.RelationTable != null ? ObjectRelationType.NAToNBRelation : ObjectRelationType.NAToOneRelation;
        public bool IsInternalSchema => LeftAttribute.IsInternalSchema;

        public override string ToString() => Name;
    }
}
