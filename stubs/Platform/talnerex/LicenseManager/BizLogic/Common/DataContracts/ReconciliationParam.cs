// Stand-in for the application platform: the legacy licence-management engine: the scope of a reconciliation run.
namespace talnerex.LicenseManager.BizLogic.Common.DataContracts
{
    public class ReconciliationParam
    {
        public bool FullScope { get; set; }
    }
}
