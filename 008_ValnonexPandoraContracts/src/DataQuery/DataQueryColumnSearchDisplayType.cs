namespace Valnonex.Pandora.Contracts.DataQuery
{
    /// <summary>
    /// How a column is shown when searching.
    /// </summary>
    public enum DataQueryColumnSearchDisplayType
    {
        Visible = 0,
        Hidden = 1,
        Automatic = 2,
        // Members the business logic (part 007) uses.
        Default = 1000,
    }
}
