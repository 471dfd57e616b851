// Stand-in for the application platform: one attribute (column) of a schema class.
using System;
using talnerex.SPS.DataLayer.Schema;

namespace talnerex.SPS.DataLayer.Schema.Internal
{
    /// <summary>A column of a class table; relation data from SchemaObjectAttribute when the seed has a row.</summary>
    public class ObjectAttribute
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

        public override string ToString() => Name;
    }
}
