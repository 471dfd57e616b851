/*
 * Declares the software operations. These map a software between its global object and a tenant
 * copy per organisational unit. They also apply change sets and license model changes,
 * post-process deleted software and apply bulk settings to arrays of software object IDs. The rest
 * unassign fingerprints and compare, apply or disconnect LIS templates.
 */
namespace Valnonex.LicenseManager.BizLogic
{
    using System;

    /// <summary>
    /// Software of the licence management: the global software and its tenant copies.
    /// </summary>
    public interface ISoftware
    {
        Guid GetGlobalSoftware(Guid softwareObjId);
        Guid GetTenantSoftware(Guid globalSoftwareObjId, Guid orgUnit);
        /// <summary>
        /// IsLicenseModelReinitRequired returns a bool that fits the isReinitRequired parameter of
        /// ApplyLicenseModelChanges, the same check-then-apply pair as in ILicenseDemand.
        /// </summary>
        bool IsLicenseModelReinitRequired(talnerex.LicenseManager.BizLogic.Common.DataContracts.ObjectChanges changes);
        void ApplyLicenseModelChanges(talnerex.LicenseManager.BizLogic.Common.DataContracts.ObjectChanges changes, bool isReinitRequired);
        System.Threading.Tasks.Task ApplyChangesAsync(talnerex.LicenseManager.BizLogic.Common.DataContracts.ObjectChanges changes);
        System.Threading.Tasks.Task StartPostProcessDeletedSoftwareAsync();
        System.Threading.Tasks.Task NormalizationCustomSoftwareProductAsync(Guid softwareObjId);
        void SetApprovalMode(Guid[] softwareObjIds, Valnonex.Contracts.LicenseManagement.ServiceContracts.SoftwareApprovalType confirmationMode, bool resetExistingManualDemands);
        void SetBaseline(Guid[] softwareObjIds, Guid userId);
        void SetLicenseModel(Guid[] softwareObjIds, Guid licenseModelId, bool resetExistingDemands);
        void SetLicenseProvider(Guid[] softwareObjIds, Guid licenseProviderId);
        void SetReportingMode(Guid[] softwareObjIds, bool enableReporting);
        void SetLisAutoSync(Guid[] softwareObjIds, bool lisAutoSync);
        void SetLisState(Guid[] softwareObjIds, talnerex.LicenseManager.BizLogic.Common.DataContracts.LisState state);
        void UnassignFingerprints(Guid softwareObjId, Valnonex.Contracts.LicenseManagement.ServiceContracts.AssignFingerprintsInfo assignFingerprintsInfo);
        void DisconnectSoftwareFromLISTemplate(Guid templateId, Guid softwareObjId, bool isCustom);
        void ApplyTemplateToSoftware(talnerex.LicenseManager.BizLogic.Common.DataContracts.SoftwareChanges changes);
        /// <summary>
        /// Returns a SoftwareChanges, the same type that ApplyTemplateToSoftware takes, so a
        /// difference set can be handed back to apply it.
        /// </summary>
        talnerex.LicenseManager.BizLogic.Common.DataContracts.SoftwareChanges GetAllDifferencesFromTemplate(Guid softwareObjId, Guid templateObjId);
        bool IsTemplateRelatedToRelevantSoftware(Guid templateId, Guid companyCode);
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<Guid, System.Collections.Generic.Dictionary<string, object>>> PrepareDifferenesFromTemplateForMultiFragments(string className, Guid[] fragmentIds);
    }
}
