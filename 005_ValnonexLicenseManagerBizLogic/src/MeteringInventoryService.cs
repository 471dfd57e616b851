namespace Valnonex.LicenseManager.BizLogic
{
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;

    /// <summary>
    /// The metering (usage) inventory of licences.
    /// </summary>
    public class MeteringInventoryService : IMeteringInventoryService
    {
    }
}
