// Stand-in for the application platform: the legacy licence-management engine: ImportedFingerprintsProcessor (its work is not here; each run is recorded).
using talnerex.LicenseManager.BizLogic;

namespace talnerex.LicenseManager.BizLogic.Components.Processes
{
    public class ImportedFingerprintsProcessor
    {
        public void Execute() => EngineCalls.Record("ImportedFingerprintsProcessor.Execute");
    }
}
