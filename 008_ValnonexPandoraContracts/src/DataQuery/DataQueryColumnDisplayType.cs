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
        Hidden = 3,
        // Members the business logic (part 007) uses; a name for a value 008 already has takes its value.
        Default = 1000,
        Edit = 1001,
        Invisible = Hidden,
        Regular = Visible,
    }
}
