namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The state of a licence demand.
    /// </summary>
    public enum LicenseDemandState
    {
        Default,
        New,
        NeedConfirmation,
        Rejected,
    }
}
