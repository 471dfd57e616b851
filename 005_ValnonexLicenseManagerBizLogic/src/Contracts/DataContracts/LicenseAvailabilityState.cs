namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Whether the licences of a pool are released for use.
    /// </summary>
    public enum LicenseAvailabilityState
    {
        NotReleased,
        Released,
    }
}
