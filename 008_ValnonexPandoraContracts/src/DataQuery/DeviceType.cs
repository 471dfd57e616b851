namespace Valnonex.Pandora.Contracts.DataQuery
{
    /// <summary>
    /// Client device class, worked out from the user agent.
    /// </summary>
    public enum DeviceType
    {
        Desktop,
        Tablet,
        Mobile,
        // Members the business logic (part 007) uses.
        Console = 1000,
        MobileOrOther = 1001,
    }
}
