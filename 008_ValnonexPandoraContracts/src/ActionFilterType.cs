namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// All is 0, so a default value applies no filtering list.
    /// </summary>
    public enum ActionFilterType
    {
        All = 0,
        Specified = 1,
        ExceptSpecified = 2,
        // Members the business logic (part 007) uses.
        Allow = 1000,
        Deny = 1001,
    }
}
