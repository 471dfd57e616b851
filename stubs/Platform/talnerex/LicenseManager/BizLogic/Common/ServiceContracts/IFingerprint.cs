// Stand-in for the application platform: the legacy licence-management engine's fingerprint service contract.
using System;

namespace talnerex.LicenseManager.BizLogic.Common.ServiceContracts
{
    public interface IFingerprint
    {
        void AssignFingerprints(Guid[] fingerprintIds, Guid softwareObjId);

        void ResetFingerprints(Guid[] fingerprintIds);

        void IgnoreFingerprints(Guid[] fingerprintIds, int reason);
    }
}
