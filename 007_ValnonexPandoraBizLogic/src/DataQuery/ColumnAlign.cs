namespace Valnonex.Pandora.Contracts.DataQuery
{
    /// <summary>Alignment of a data query column (the values of <see cref="DataQueryColumn.Alignment"/>, as <see cref="DataQueryColumnAlignment"/>).</summary>
    public enum ColumnAlign
    {
        Left = DataQueryColumnAlignment.Left,
        Center = DataQueryColumnAlignment.Center,
        Right = DataQueryColumnAlignment.Right,
        /// <summary>Aligned as the value type suggests: flags centred.</summary>
        Align = Center
    }
}
