/*
 * Checks and changes the classification of fingerprints through an IFingerprint service, which is
 * resolved from ContainerFactory on first use and cached in a field. CheckCommonTenant loads the
 * OU of each given fingerprint and reports whether they all share one. ClassifyFingerprints picks
 * assign, reset or ignore from the combination of software id and reason.
 */
using System;
using System.Data;
using Valnonex.Common;
using Valnonex.Contracts.LicenseManagement.ServiceContracts;
using Valnonex.Hosting.Contracts;
using Valnonex.LicenseManager.BizLogic.Helpers;
using talnerex.LicenseManager.BizLogic.Common.ServiceContracts;
using talnerex.LicenseManager.BizLogic.Components;
using talnerex.SPS.DataLayer;
using IFingerprint = talnerex.LicenseManager.BizLogic.Common.ServiceContracts.IFingerprint;

namespace Valnonex.LicenseManager.BizLogic.Services
{
    public class FingerprintDataService : IFingerprintDataService
    {
        private IFingerprint _fingerprintService;

        private IFingerprint Service => _fingerprintService ?? (_fingerprintService = ContainerFactory.Resolver.Get<IFingerprint>());

        public bool CheckCommonTenant(Guid[] fingerprintIds)
        {
            // Zero or one id trivially shares a tenant, so no query is made.
            if (fingerprintIds?.Length <= 1)
            {
                return true;
            }

            DataTable fpList = FragmentRequestBase.SimpleLoad(DataLayerHelper.SPSApplicationClassBaseId, 
                "T(SPSCommonClassBase).OU AS OU", 
                DataLayerHelper.BuildInCondition("[Expression-ObjectID]", fingerprintIds));

            // Each row's OU is compared with the first row's, and OUs that cannot be parsed become
            // Guid.Empty, so they match each other. For example, rows with OUs A, A and B return
            // false at the third row.
            var firstOU = ConvertHelper.ParseGuid(fpList.Rows[0]["OU"], Guid.Empty);
            for (int i = 1; i < fpList.Rows.Count; i++)
            {
                DataRow rw = fpList.Rows[i];
                if (firstOU != ConvertHelper.ParseGuid(rw["OU"], Guid.Empty))
                {
                    return false;
                }
            }

            return true;
        }

        public void ClassifyFingerprints(Guid softwareObjId, Guid[] fingeprintIDs, int reason)
        {
            // A software id with reason 0 assigns, no software id with reason 0 resets, and a
            // nonzero reason without a software id ignores with that reason. A software id
            // together with a nonzero reason is rejected with a PandoraException.
            if (softwareObjId != Guid.Empty && reason == 0)
            {
                Service.AssignFingerprints(fingeprintIDs, softwareObjId);
            }
            else if (softwareObjId == Guid.Empty && reason == 0)
            {
                Service.ResetFingerprints(fingeprintIDs);
            }
            else if (reason != 0 && softwareObjId == Guid.Empty)
            {
                Service.IgnoreFingerprints(fingeprintIDs, reason);
            }
            else
            {
                throw new PandoraException("Invalid input data");
            }
        }
    }
}
