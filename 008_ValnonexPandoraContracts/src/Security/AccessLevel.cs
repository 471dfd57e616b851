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
        // Members the business logic (part 007) uses.
        FULL = 1000,
        Inactive = 1001,
        NONE = 1002,
        UNDEFINED = 1003,
    }
}
