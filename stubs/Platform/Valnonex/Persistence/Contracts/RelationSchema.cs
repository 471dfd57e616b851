// Stand-in for the application platform.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>A schema relation between two classes (left and right side).</summary>
    public class RelationSchema : SchemaObject
    {
        public string Name { get; set; }
    
        public string TargetClass { get; set; }
    
        public Cardinality Cardinality { get; set; }

        public RelationType RelationType { get; set; }

        public DataType AttributeDataTypeLeft { get; set; }

        public SchemaObjectInfo ClassLeft { get; set; }

        public SchemaObjectInfo ClassRight { get; set; }

        public SchemaObjectInfo AttributeLeft { get; set; }

        public SchemaObjectInfo AttributeRight { get; set; }

        public string AttributeNameLeft { get; set; }

        public string AttributeNameRight { get; set; }

        public string DisplayNameLeft { get; set; }

        public string DisplayNameRight { get; set; }

        public string DescriptionLeft { get; set; }

        public string DescriptionRight { get; set; }

        public string DisplayExpressionLeft { get; set; }

        public string DisplayExpressionRight { get; set; }

        public bool EnableHistory { get; set; }

        /// <summary>The table of an n:m relation (null for 1:n).</summary>
        public string DbNxMTableName { get; set; }

        public override void AcceptVisitor(ISchemaObjectVisitor visitor) => visitor.VisitRelationSchema(this);
    }
}
