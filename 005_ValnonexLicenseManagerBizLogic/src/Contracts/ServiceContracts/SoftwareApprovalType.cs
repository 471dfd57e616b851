namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// How licence demands of a software are approved.
    /// </summary>
    public enum SoftwareApprovalType
    {
    }
}
