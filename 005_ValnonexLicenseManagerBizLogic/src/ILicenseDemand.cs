/*
 * Declares the license demand operations that LicenseDemandService implements; most of them take
 * an array of demand object IDs and act on all of them in one call.
 */
namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using Valnonex.Contracts.LicenseManagement.DataContracts;

    /// <summary>
    /// Licence demands: confirmation, registration, classification and removal.
    /// </summary>
    public interface ILicenseDemand
    {
        void ApproveDemands(Guid[] demandObjIds, string comment);
        void DenyDemands(Guid[] demandObjIds, string comment);
        void ResetDemands(Guid[] demandObjIds, string comment);
        void RegisterManualDemands(RegisterDemandsInfo demands);
        /// <summary>
        /// LicenseDemandService passes only SoftwareIdsArray here, with no target IDs.
        /// </summary>
        void RegisterAnonymousDemand(RegisterDemandsInfo demands);
        void SetLicenseModel(Guid[] demandObjIds, Guid licenseModelId);
        void SetSoftware(Guid[] demandObjIds, Guid softwareId, Guid licenseModelId);
        void IgnoreDemands(Guid[] demandObjIds, IgnoreDemandsInfo info);
        void ResetIgnoredDemands(Guid[] demandObjIds, bool exceptFromCalculation, string reason);
        void DeleteDemandsAsync(Guid[] demandObjIds);
        System.Threading.Tasks.Task RemoveInvalidDemandsAsync();
        /// <summary>
        /// IsReinitRequired and ApplyChangesAsync form a pair: the bool that one returns can be
        /// passed as isReinitRequired to the other for the same ObjectChanges.
        /// </summary>
        bool IsReinitRequired(talnerex.LicenseManager.BizLogic.Common.DataContracts.ObjectChanges changes);
        System.Threading.Tasks.Task ApplyChangesAsync(talnerex.LicenseManager.BizLogic.Common.DataContracts.ObjectChanges changes, bool isReinitRequired);
    }
}
