// Stand-in for the application platform: a relation between two classes, from the relation attribute that holds it.
namespace talnerex.SPS.DataLayer.Schema.Internal
{
    public class ObjectRelation : IRelation
    {
        public ObjectRelation(ObjectAttribute attribute)
        {
            LeftAttribute = attribute;
            RightAttribute = attribute.RelationAttributeOtherSide;
        }

        /// <summary>The relation attribute's ID.</summary>
        public System.Guid ID => LeftAttribute.ID;

        public string Name => LeftAttribute.Class?.Name + "." + LeftAttribute.Name;
        /// <summary>The relation attribute (the end that holds the relation).</summary>
        public ObjectAttribute LeftAttribute { get; }
        /// <summary>The target class's column the relation points at.</summary>
        public ObjectAttribute RightAttribute { get; }
        /// <summary>n:m when the relation is stored in its own table, else n:1.</summary>
        public ObjectRelationType RelationClass => LeftAttribute.RelationTable != null ? ObjectRelationType.NAToNBRelation : ObjectRelationType.NAToOneRelation;
        public bool IsInternalSchema => LeftAttribute.IsInternalSchema;
        /// <summary>The class the relation points at.</summary>
        public ObjectClass RightClass => LeftAttribute.RelationOtherSide;
        /// <summary>The table of an n:m relation (null for n:1).</summary>
        public string DBNMTableName => LeftAttribute.RelationTable;
        /// <summary>The class of the n:m table (null for n:1).</summary>
        public ObjectClass NMDataDefinition => DBNMTableName != null && SPSDataEngineSchemaReader.ObjectClasses.TryGetValue(DBNMTableName, out ObjectClass c) ? c : null;
        /// <summary>The n:m table's column holding the relation attribute's end (named after the attribute).</summary>
        public ObjectAttribute LeftNMAttribute => NMDataDefinition != null && NMDataDefinition.AttributeTable.TryGetValue(LeftAttribute.Name, out ObjectAttribute a) ? a : null;
        /// <summary>The n:m table's column holding the target's ID.</summary>
        public ObjectAttribute RightNMAttribute => NMDataDefinition != null && NMDataDefinition.AttributeTable.TryGetValue(LeftAttribute.RelationTargetColumn ?? "ID", out ObjectAttribute a) ? a : null;

        public override string ToString() => Name;
    }
}
