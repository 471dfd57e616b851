namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// The metering (usage) inventory of licences.
    /// </summary>
    public interface IMeteringInventoryService
    {
    }
}
