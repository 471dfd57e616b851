namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// None is the 0 default and is distinct from Hidden.
    /// </summary>
    public enum EntityEnumerationVisibilityMode
    {
        None = 0,
        Hidden = 1,
        Visible = 2,
        // Members the business logic (part 007) uses.
        Default = 1000,
        Independent = 1001,
        Normal = 1002,
    }
}
