namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// SaaS applications and their usages.
    /// </summary>
    public interface ISaaSManagementService
    {
    }
}
