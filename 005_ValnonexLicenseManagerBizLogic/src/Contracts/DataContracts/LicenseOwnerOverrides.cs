namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Which parts of the owner a transfer overrides.
    /// </summary>
    public class LicenseOwnerOverrides
    {
        public bool OverrideCostCenter { get; set; }
        public bool OverrideOrgUnit { get; set; }
        public bool OverrideLocation { get; set; }
    }
}
