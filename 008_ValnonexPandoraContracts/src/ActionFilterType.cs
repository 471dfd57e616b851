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
    }
}
