namespace Valnonex.Pandora.Contracts.DataQuery
{
    /// <summary>
    /// Client device class, worked out from the user agent.
    /// </summary>
    public enum DeviceType
    {
        Desktop,
        Tablet,
        Mobile
    }
}
