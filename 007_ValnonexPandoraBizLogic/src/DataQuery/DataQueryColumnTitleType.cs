namespace Valnonex.Pandora.Contracts.DataQuery
{
    /// <summary>Where a data query column's title comes from (the values of <see cref="DataQueryColumn.TitleType"/>).</summary>
    public static class DataQueryColumnTitleType
    {
        /// <summary>The title stored with the column.</summary>
        public const int SpecifiedManually = 0;

        /// <summary>The display name of the schema attribute the column reads.</summary>
        public const int SchemaTitle = 1;

        /// <summary>The title is computed by an expression (not localized).</summary>
        public const int Expression = 2;
    }
}
