// Stand-in for the application platform.
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    /// <summary>Outcome of checking an ASQL column list or condition against the schema.</summary>
    public class SchemaValidationResult
    {
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }
        public SchemaValidationResultColumn[] Columns { get; set; } = new SchemaValidationResultColumn[0];
    }

    public class SchemaValidationResultColumn
    {
        public string Name { get; set; }
        public string AttributeName { get; set; }
        /// <summary>The same as <see cref="Name"/>.</summary>
        public string ColumnName => Name;
        public QueryAttributeType DataType { get; set; }
        /// <summary>The class of the attribute the column reads (null for a computed column).</summary>
        public string ClassName { get; set; }
        /// <summary>The column's value type as the data query columns name it.</summary>
        public Valnonex.Services.Description.Contracts.ColumnType ValueType { get; set; }
        /// <summary>The class a relation column leads to (null for other columns).</summary>
        public talnerex.SPS.DataLayer.Schema.Internal.ObjectClass RelationClass { get; set; }
        /// <summary>The display expression of <see cref="RelationClass"/> (null when it has none).</summary>
        public string RelationDisplayStringExpr { get; set; }
    }
}
