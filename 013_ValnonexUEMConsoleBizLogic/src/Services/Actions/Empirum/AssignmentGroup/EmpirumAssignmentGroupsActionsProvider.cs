/*
 * Maps action names sent by callers to Empirum assignment-group actions. The constructor fills a
 * table from names to handlers, and ExecuteAction looks up the name and runs its handler with the
 * selected ids and extra parameters. Every handler delegates to BasicAssignmentGroupAction from
 * the base provider. Each passes the action class to run, a metadata callback that returns null,
 * and Empirum as the management system, so the handlers differ only in the action type they name.
 */
using System;
using System.Collections.Generic;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.Domain.Models.Enums;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.AssignmentGroup
{
    public class EmpirumAssignmentGroupsActionsProvider : BaseActionsProvider, IActionsFactory
    {
        /// <summary>
        /// Keys are matched with the default string comparer, so names are case-sensitive; for
        /// example, "Activate-assignment-groups" would not be found.
        /// </summary>
        private readonly Dictionary<string, Func<Guid[], string, List<AsyncOperationResult>>> _actions;
        
        public EmpirumAssignmentGroupsActionsProvider(IDependencyResolver resolver) : base(resolver)
        {
            // Each handler is a method group bound to this instance. Dictionary.Add throws on a
            // repeated key, so adding a duplicate name here makes the constructor fail.
            _actions = new Dictionary<string, Func<Guid[], string, List<AsyncOperationResult>>>();
            _actions.Add("assign-devices-to-assignment-groups", this.AssignDevicesToAssignmentGroups);
            _actions.Add("unassign-devices-from-assignment-groups", this.UnassignDevicesFromAssignmentGroups);
            _actions.Add("assign-softwares-to-assignment-groups", this.AssignSoftwaresToAssignmentGroups);
            _actions.Add("unassign-softwares-from-assignment-groups", this.UnassignSoftwaresFromAssignmentGroups);
            _actions.Add("insert-assignment-group", this.InsertAssignmentGroup);
            _actions.Add("update-assignment-group", this.UpdateAssignmentGroup);
            _actions.Add("delete-assignment-group", this.DeleteAssignmentGroup);
            _actions.Add("set-distribution-commands-for-assignment-groups", this.SetDistributionCommands);
            _actions.Add("activate-assignment-groups", this.ActivateGroups);
            _actions.Add("deactivate-assignment-groups", this.DeactivateGroups);
        }
        /// <summary>
        /// Each wrapper below matches the table's delegate type: it takes the selected ids and the
        /// raw additional-parameter string and returns the operation results built by the base
        /// provider.
        /// </summary>
        private List<AsyncOperationResult> AssignDevicesToAssignmentGroups(Guid[] ids, string additionalParams)
        {
            return BasicAssignmentGroupAction(ids, additionalParams, typeof(EmpirumActionAssignmentGroupAssignDevices), metaDataAction => null, UEMManagementSystemTypeDomain.Empirum);
        }
        private List<AsyncOperationResult> UnassignDevicesFromAssignmentGroups(Guid[] ids, string additionalParams)
        {
            // The additional-parameter string is passed through unchanged. The unassign-device and
            // unassign-software actions read it as a JSON array of GUIDs.
            return BasicAssignmentGroupAction(ids, additionalParams, typeof(EmpirumActionAssignmentGroupUnassignDevices), metaDataAction => null, UEMManagementSystemTypeDomain.Empirum);
        }
        private List<AsyncOperationResult> AssignSoftwaresToAssignmentGroups(Guid[] ids, string additionalParams)
        {
            return BasicAssignmentGroupAction(ids, additionalParams, typeof(EmpirumActionAssignmentGroupAssignSoftwares), metaDataAction => null, UEMManagementSystemTypeDomain.Empirum);
        }
        private List<AsyncOperationResult> UnassignSoftwaresFromAssignmentGroups(Guid[] ids, string additionalParams)
        {
            return BasicAssignmentGroupAction(ids, additionalParams, typeof(EmpirumActionAssignmentGroupUnassignSoftwares), metaDataAction => null, UEMManagementSystemTypeDomain.Empirum);
        }
        private List<AsyncOperationResult> InsertAssignmentGroup(Guid[] ids, string additionalParams)
        {
            return BasicAssignmentGroupAction(ids, additionalParams, typeof(EmpirumActionAssignmentGroupInsert), metaDataAction => null, UEMManagementSystemTypeDomain.Empirum);
        }
        private List<AsyncOperationResult> UpdateAssignmentGroup(Guid[] ids, string additionalParams)
        {
            return BasicAssignmentGroupAction(ids, additionalParams, typeof(EmpirumActionAssignmentGroupUpdate), metaDataAction => null, UEMManagementSystemTypeDomain.Empirum);
        }
        private List<AsyncOperationResult> DeleteAssignmentGroup(Guid[] ids, string additionalParams)
        {
            return BasicAssignmentGroupAction(ids, additionalParams, typeof(EmpirumActionAssignmentGroupDelete), metaDataAction => null, UEMManagementSystemTypeDomain.Empirum);
        }
        private List<AsyncOperationResult> SetDistributionCommands(Guid[] ids, string additionalParams)
        {
            return BasicAssignmentGroupAction(ids, additionalParams, typeof(EmpirumActionAssignmentGroupSetDistributionCommands), metaDataAction => null, UEMManagementSystemTypeDomain.Empirum);
        }
        private List<AsyncOperationResult> ActivateGroups(Guid[] ids, string additionalParams)
        {
            return BasicAssignmentGroupAction(ids, additionalParams, typeof(EmpirumActionAssignmentGroupActivate), metaDataAction => null, UEMManagementSystemTypeDomain.Empirum);
        }
        private List<AsyncOperationResult> DeactivateGroups(Guid[] ids, string additionalParams)
        {
            return BasicAssignmentGroupAction(ids, additionalParams, typeof(EmpirumActionAssignmentGroupDeactivate), metaDataAction => null, UEMManagementSystemTypeDomain.Empirum);
        }
        #region IActionsFactory implementation

        /// <summary>
        /// Unknown names yield an empty list rather than an exception, so a caller cannot tell an
        /// unknown action from one that produced no results.
        /// </summary>
        public List<AsyncOperationResult> ExecuteAction(string actionName, Guid[] ids, string aditionalParrams)
        {
            if (!IsExistAction(actionName))
            {
                return new List<AsyncOperationResult>();
            }
            // The lookup cannot miss here because IsExistAction has just confirmed the key. The
            // ids and parameters go to the handler unchanged.
            return _actions[actionName](ids, aditionalParrams);
        }

        /// <summary>
        /// Callers can use this to test a name before calling ExecuteAction. It checks the same
        /// table, so its answer agrees with what ExecuteAction will run.
        /// </summary>
        public bool IsExistAction(string actionName)
        {
            return _actions.ContainsKey(actionName);
        }

        public void WaitingJobs(List<AsyncOperationResult> actionSyncOperations)
        {
        }

        #endregion IActionsFactory implementation
    }
}
