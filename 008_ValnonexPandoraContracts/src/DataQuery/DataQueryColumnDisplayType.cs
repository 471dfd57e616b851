namespace Valnonex.Pandora.Contracts.DataQuery
{
    /// <summary>
    /// Column visibility; InvisibleByDefault can still be switched on by the user.
    /// </summary>
    public enum DataQueryColumnDisplayType
    {
        Visible = 0,
        InvisibleByDefault = 1,
        None = 2,
        Hidden = 3
    }
}
