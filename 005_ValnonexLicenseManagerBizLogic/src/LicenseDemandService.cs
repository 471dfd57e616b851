/*
 * Implements ILicenseDemand by forwarding each call to the LicenseDemandManager singleton,
 * unpacking data contracts into plain arguments on the way. RemoveInvalidDemandsAsync and
 * ApplyChangesAsync move their work onto the thread pool with Task.Run; the other methods run on
 * the caller's thread.
 */
namespace Valnonex.LicenseManager.BizLogic
{
    using System;
    using System.Linq;
    using Valnonex.Contracts.LicenseManagement.DataContracts;
    using talnerex.LicenseManager.BizLogic.Components.LicenseDemand;

    /// <summary>
    /// The licence demand service: hands the demand operations to the licence-management engine.
    /// </summary>
    public class LicenseDemandService : ILicenseDemand
    {
        /// <summary>
        /// Evaluated on each use, so every call goes to whatever LicenseDemandManager.Instance
        /// returns at that moment.
        /// </summary>
        private static LicenseDemandManager Manager => LicenseDemandManager.Instance;

        public void ApproveDemands(Guid[] demandObjIds, string comment) => Manager.ApproveDemands(demandObjIds, comment);

        public void DenyDemands(Guid[] demandObjIds, string comment) => Manager.DenyDemands(demandObjIds, comment);

        public void ResetDemands(Guid[] demandObjIds, string comment) => Manager.ResetDemands(demandObjIds, comment);

        /// <summary>
        /// TargetIDs is copied into an array with ToArray, while SoftwareIdsArray is passed as it
        /// is.
        /// </summary>
        public void RegisterManualDemands(RegisterDemandsInfo demands) => Manager.RegisterManualDemands(demands.SoftwareIdsArray, demands.TargetIDs.ToArray());

        public void RegisterAnonymousDemand(RegisterDemandsInfo demands) => Manager.RegisterAnonymousDemand(demands.SoftwareIdsArray);

        public void SetLicenseModel(Guid[] demandObjIds, Guid licenseModelId) => Manager.SetLicenseModel(demandObjIds, licenseModelId);

        public void SetSoftware(Guid[] demandObjIds, Guid softwareId, Guid licenseModelId) => Manager.SetSoftware(demandObjIds, softwareId, licenseModelId);

        /// <summary>
        /// Only BaseDemandID and Reason are taken from the info object.
        /// </summary>
        public void IgnoreDemands(Guid[] demandObjIds, IgnoreDemandsInfo info) => Manager.IgnoreDemands(demandObjIds, info.BaseDemandID, info.Reason);

        public void ResetIgnoredDemands(Guid[] demandObjIds, bool exceptFromCalculation, string reason) => Manager.ResetIgnoredDemands(demandObjIds, exceptFromCalculation, reason);

        public void DeleteDemandsAsync(Guid[] demandObjIds) => Manager.DeleteDemands(demandObjIds);

        public System.Threading.Tasks.Task RemoveInvalidDemandsAsync() => System.Threading.Tasks.Task.Run(() => Manager.RemoveInvalidDemands());

        /// <summary>The requirement is assigned anew when its software, licence model or target changed.</summary>
        public bool IsReinitRequired(talnerex.LicenseManager.BizLogic.Common.DataContracts.ObjectChanges changes)
            => changes.Classes.Values.Any(c => c.Changes.ContainsKey("Software") || c.Changes.ContainsKey("LicenseModel") || c.Changes.ContainsKey("Target"));

        /// <summary>
        /// Only changes.ObjectID is forwarded, so the manager gets the object and the reinit flag
        /// but not the changed keys. Example: a change set whose class changes include Target makes
        /// IsReinitRequired return true, and that value can then be passed here.
        /// </summary>
        public System.Threading.Tasks.Task ApplyChangesAsync(talnerex.LicenseManager.BizLogic.Common.DataContracts.ObjectChanges changes, bool isReinitRequired)
            => System.Threading.Tasks.Task.Run(() => Manager.ApplyChanges(changes.ObjectID, isReinitRequired));
    }
}
