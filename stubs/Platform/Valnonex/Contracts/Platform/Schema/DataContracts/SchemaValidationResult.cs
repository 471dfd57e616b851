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
    }
}
