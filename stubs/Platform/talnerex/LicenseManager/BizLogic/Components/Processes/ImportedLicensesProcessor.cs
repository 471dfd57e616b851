// Stand-in for the application platform: the legacy licence-management engine: ImportedLicensesProcessor (its work is not here; each run is recorded).
using talnerex.LicenseManager.BizLogic;

namespace talnerex.LicenseManager.BizLogic.Components.Processes
{
    public class ImportedLicensesProcessor
    {
        public void Execute() => EngineCalls.Record("ImportedLicensesProcessor.Execute");
    }
}
