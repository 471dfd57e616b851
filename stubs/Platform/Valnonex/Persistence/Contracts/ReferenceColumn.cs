// Stand-in for the application platform: a described column that references another class.
namespace Valnonex.Persistence.Contracts
{
    public class ReferenceColumn : QueryColumn
    {
        /// <summary>The referenced class.</summary>
        public string ReferenceTo { get; set; }

        /// <summary>The class the column belongs to.</summary>
        public string SchemaClassName { get; set; }

        public string ReferenceAttributeName { get; set; }

        public Cardinality RelationType { get; set; }

        public bool IsManyToMany { get; set; }

        /// <summary>True when the column references at most one object.</summary>
        public bool IsOneToOne { get; set; }

        /// <summary>The table of an n:m relation.</summary>
        public string MmTableName { get; set; }
    }
}
