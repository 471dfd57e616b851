/*
 * Maps action names to the ServiceStore assignment-group actions and runs the one requested. The
 * constructor fills a dictionary from each name to a handler. Every handler passes the group ids,
 * the raw additional parameters and the concrete action type to the base class's
 * BasicAssignmentGroupAction. ExecuteAction looks the name up and returns an empty result list for
 * names it does not know, so callers can send every action name here without a check first.
 */
using System;
using System.Collections.Generic;

using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.ServiceStore.AssignmentGroup
{
  public class ServiceStoreAssignmentGroupsActionsProvider : BaseActionsProvider, IActionsFactory
    {
        /// <summary>
        /// Keys use the default string comparer, so they match case-sensitively. For example,
        /// "Assign-Devices-To-Assignment-Groups" is not found.
        /// </summary>
        private readonly Dictionary<string, Func<Guid[], string, List<AsyncOperationResult>>> _actions;

        public ServiceStoreAssignmentGroupsActionsProvider(IDependencyResolver resolver) 
            : base(resolver)
        {
            _actions = new Dictionary<string, Func<Guid[], string, List<AsyncOperationResult>>>();

            // Adding a duplicate key here would throw, so each action name may appear only once.
            _actions.Add("assign-devices-to-assignment-groups", AssignDevicesToAssignmentGroups);
            _actions.Add("unassign-devices-from-assignment-groups", UnassignDevicesFromAssignmentGroups);
            _actions.Add("assign-softwares-to-assignment-groups", AssignSoftwaresToAssignmentGroups);
            _actions.Add("unassign-softwares-from-assignment-groups", UnassignSoftwaresFromAssignmentGroups);
        }

        #region private methods

        private List<AsyncOperationResult> AssignDevicesToAssignmentGroups(Guid[] ids, string additionalParams)
        {
           
            // The same null-returning callback and the NotFound system type are passed for all
            // four actions. Only the action type differs between the handlers.
            return BasicAssignmentGroupAction(
                ids, 
                additionalParams,
                typeof (ServiceStoreActionAssignmentGroupAssignDevices),
                (metaDataAction) => null,
                Domain.Models.Enums.UEMManagementSystemTypeDomain.NotFound );
        }

        private List<AsyncOperationResult> UnassignDevicesFromAssignmentGroups(Guid[] ids, string additionalParams)
        {

            return BasicAssignmentGroupAction(
                ids,
                additionalParams,
                typeof(ServiceStoreActionAssignmentGroupUnassignDevices),
                (metaDataAction) => null,
                Domain.Models.Enums.UEMManagementSystemTypeDomain.NotFound);
        }

        private List<AsyncOperationResult> AssignSoftwaresToAssignmentGroups(Guid[] ids, string additionalParams)
        {
            return BasicAssignmentGroupAction(
                ids,
                additionalParams,
                typeof(ServiceStoreActionAssignmentGroupAssignSoftwares),
                (metaDataAction) => null,
                Domain.Models.Enums.UEMManagementSystemTypeDomain.NotFound);
        }

        private List<AsyncOperationResult> UnassignSoftwaresFromAssignmentGroups(Guid[] ids, string additionalParams)
        {
            return BasicAssignmentGroupAction(
                ids,
                additionalParams,
                typeof(ServiceStoreActionAssignmentGroupUnassignSoftwares),
                (metaDataAction) => null,
                Domain.Models.Enums.UEMManagementSystemTypeDomain.NotFound);
        }

        #endregion

        /// <summary>
        /// An unknown name yields an empty list rather than an exception. UEMGroupsActionsProvider
        /// relies on this when it forwards every name to this provider.
        /// </summary>
        public List<AsyncOperationResult> ExecuteAction(string actionName, 
            Guid[] ids, string aditionalParrams)
        {
            if (!IsExistAction(actionName))
            {
                return new List<AsyncOperationResult>();
            }

            // The handler gets the ids and parameters as they are, and its result list is returned
            // to the caller directly.
            return _actions[actionName](ids, aditionalParrams);
        }

        public bool IsExistAction(string actionName)
        {
            return _actions.ContainsKey(actionName);
        }

        /// <summary>
        /// This has no body, so the results passed in are left as they are and the call returns at
        /// once.
        /// </summary>
        public void WaitingJobs(List<AsyncOperationResult> actionSyncOperations)
        {

        }
    }
}
