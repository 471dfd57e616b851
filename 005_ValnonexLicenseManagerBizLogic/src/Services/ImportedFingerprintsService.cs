/*
 * Runs a new ImportedFingerprintsProcessor on each call. Activate does the same run but logs any
 * exception as an error instead of letting it propagate. No mutex guards this run, so this class
 * does not prevent overlapping activations.
 */
using System;
using Valnonex.Contracts.Common.Services;
using Valnonex.LicenseManager.BizLogic.Common;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components.Processes;
using talnerex.LicenseManager.BizLogic;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    public class ImportedFingerprintsService : IImportedFingerprintsWorker, IActivatable
    {
        public void ProcessFingerprints()
        {
            var importer = new ImportedFingerprintsProcessor();
            importer.Execute();
        }

        public void Activate()
        {
            try
            {
                ProcessFingerprints();
            }
            catch (Exception exception)
            {
                LogHelper.LogError($"Exception occurred in worker IImportedFingerprintsWorker.ProcessFingerprints {exception}");
            }
        }
    }
}
