// Stand-in for the application platform: the legacy licence-management engine: ServiceBookingDemandsManager (its work is not here; each step is recorded).
using talnerex.LicenseManager.BizLogic;
namespace talnerex.LicenseManager.BizLogic.Components.Processes
{
    public class ServiceBookingDemandsManager
    {
        public static ServiceBookingDemandsManager Instance { get; } = new ServiceBookingDemandsManager();

        public void RemoveInvalidDemands() => EngineCalls.Record("ServiceBookingDemandsManager.RemoveInvalidDemands");

        public void CreateDemands() => EngineCalls.Record("ServiceBookingDemandsManager.CreateDemands");

        public void ApproveDemands() => EngineCalls.Record("ServiceBookingDemandsManager.ApproveDemands");
    }
}
