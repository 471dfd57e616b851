namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The state of a licence.
    /// </summary>
    public enum LicenseState
    {
        New,
        InUse,
        Released,
        Exhausted,
        Upgraded,
        Superseded,
    }
}
