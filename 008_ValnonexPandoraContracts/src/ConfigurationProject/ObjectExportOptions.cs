/*
 * Describes how rows of one table are exported: which columns are excluded, an extra where text,
 * and which N2M relations are included.
 */
namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public class ObjectExportOptions
    {
        public ObjectExportOptions()
        {
        }

        /// <summary>
        /// Stores the arrays as passed, so later changes to the caller's arrays show through here.
        /// </summary>
        public ObjectExportOptions(string tableName, string[] excludedColumns, string additionalWhere,
            string[] includedN2MRelations)
        {
            TableName = tableName;
            ExcludedColumns = excludedColumns;
            AdditionalWhere = additionalWhere;
            IncludedN2MRelations = includedN2MRelations;
        }

        public string TableName { get; set; }
        public string[] ExcludedColumns { get; set; }
        public string AdditionalWhere { get; set; }
        public string[] IncludedN2MRelations { get; set; }
    }
}
