namespace Valnonex.Contracts.LicenseManagement.ServiceContracts
{
    /// <summary>
    /// The overnight worker that makes licence demands from the inventory.
    /// </summary>
    public interface IInventoryDemandsWorker
    {
        void RemoveInvalidInventoryDemands();
    }
}
