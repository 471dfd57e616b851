namespace Valnonex.Pandora.Contracts.Security
{
    /// <summary>
    /// Denied is -1, below Undefined at 0, so it orders lowest when levels are compared.
    /// </summary>
    public enum AccessLevel
    {
        Denied = -1,
        Undefined = 0,
        Allowed = 1,
        // The names the business logic (part 007) uses for the same levels.
        FULL = Allowed,
        NONE = Denied,
        UNDEFINED = Undefined,
        Inactive = Undefined,
    }
}
