namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// What to do with the tenancy of organisational units.
    /// </summary>
    public enum LicenseManagementTenancyAction
    {
        Enable,
        Disable,
    }
}
