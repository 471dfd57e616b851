// Stand-in for the application platform: the legacy licence-management engine: InventoryDemandsManager (its work is not here; each step is recorded).
namespace talnerex.LicenseManager.BizLogic.Components.Processes
{
    public class InventoryDemandsManager
    {
        public static InventoryDemandsManager Instance { get; } = new InventoryDemandsManager();

        public void RemoveInvalidDemands() => EngineCalls.Record("InventoryDemandsManager.RemoveInvalidDemands");

        public void CreateDemands() => EngineCalls.Record("InventoryDemandsManager.CreateDemands");
    }
}
