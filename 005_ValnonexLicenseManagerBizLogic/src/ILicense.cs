/*
 * Declares the license operations that LicenseService implements. It covers applying change sets,
 * post-processing deleted licenses, end of maintenance, assignment counts, base and upgrade
 * hierarchies, usage and the tenant lookup. It also covers bulk model, transfer and lease calls on
 * arrays of license object IDs.
 */
namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using Valnonex.Contracts.LicenseManagement.DataContracts;
    using talnerex.LicenseManager.BizLogic.Common.DataContracts;

    /// <summary>
    /// Licences of the licence management: changes, hierarchy, usage, transfer and lease.
    /// </summary>
    public interface ILicense
    {
        void ApplyChanges(ObjectChanges changes, bool isReinitRequired);
        System.Threading.Tasks.Task ApplyChangesAsync(ObjectChanges changes, bool isReinitRequired);
        void ApplyLicensePoolChanges(ObjectChanges changes);
        void StartPostProcessDeletedLicense();
        void EndOfMaintenanceLicense(Guid licenseObjId, EndOfMaintenanceLicenseInfo info);
        /// <summary>
        /// Both counts come back as out parameters; LicenseService sets both to 0 when the
        /// assignment table does not exist.
        /// </summary>
        void GetAssignmentsCount(Guid licenseId, out int demandCount, out int usageCount);
        LicenseUpdateInfoCollection GetBaseLicenseHierarchy(Guid licenseId, bool recursive);
        LicenseUpdateInfoCollection GetUpgradeLicenseHierarchy(Guid licenseId, bool recursive);
        LicenseTargetUsage GetLicenseUsage(Guid licenseObjId);
        Guid GetTenantOrganizationalUnit(Guid orgUnit);
        void LeaseLicenses(Guid[] licenseObjIds, ProvideLicenseInfo info);
        void SetLicenseModel(Guid[] licenseObjIds, Guid licenseModelId);
        void TransferLicenses(Guid[] licenseObjIds, TransferLicenseInfo info);
    }
}
