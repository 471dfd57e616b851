/*
 * Runs assignment-group actions on both Empirum and ServiceStore, then follows up with activation.
 * Each call is checked against the Empirum provider's action names and sent to both providers. The
 * ServiceStore provider contributes results only for names it knows. The given group ids are then
 * loaded from ServiceStore, and those marked Inactive are sent to Empirum's
 * "activate-assignment-groups" action. All results are combined into one list, and only the
 * Empirum provider is consulted for job waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.AssignmentGroup;
using Valnonex.UEMConsole.BizLogic.Services.Actions.ServiceStore.AssignmentGroup;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore;
using Valnonex.UEMConsole.Domain.Models.Enums;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.UEM
{
    public class UEMGroupsActionsProvider : IActionsFactory
    {
        private readonly IActionsFactory _empirumAssignmentGroupsActionsProvider;
        private readonly IActionsFactory _serviceStoreAssignmentGroupsActionsProvider;
        /// <summary>
        /// Used only to load groups by id so that their activation status can be checked after the
        /// main action.
        /// </summary>
        private readonly IServiceStoreAssignmentGroupService _serviceStoreAssignmentGroupService;

        public UEMGroupsActionsProvider(IDependencyResolver resolver)
        {
            _empirumAssignmentGroupsActionsProvider = new EmpirumAssignmentGroupsActionsProvider(resolver);
            _serviceStoreAssignmentGroupsActionsProvider = new ServiceStoreAssignmentGroupsActionsProvider(resolver);
            
            _serviceStoreAssignmentGroupService = new ServiceStoreAssignmentGroupService(resolver);
        }

        public List<AsyncOperationResult> ExecuteAction(string actionName, Guid[] ids, string additionalParams)
        {
            // Only the Empirum provider decides whether a name is valid. A name known only to the
            // ServiceStore provider still throws here.
            if (!IsExistAction(actionName))
            {
                throw new Exception("The action isn't implemented");
            }

            var result = new List<AsyncOperationResult>();

            // Empirum runs first, then ServiceStore, so Empirum results come first in the combined
            // list.
            result.AddRange(
                _empirumAssignmentGroupsActionsProvider.ExecuteAction(
                    actionName, ids, additionalParams));

            result.AddRange(
                _serviceStoreAssignmentGroupsActionsProvider.ExecuteAction(
                    actionName, ids, additionalParams));

            // Add action 'activate-assignment-groups' on Empirum for the groups with status = Inactive (id = 1). 
            var groups = _serviceStoreAssignmentGroupService.Get(ids.Select(x => x.ToString()));

            // The filter is lazy and runs once, when ToArray materialises the ObjectID array.
            var groupsToActivate = groups.Where(x => x.Status == UEMAssignmentGroupStatusDomain.Inactive);
            var grouIdsToActivate = groupsToActivate.Select(x => x.ObjectID).ToArray();

            const string activateAssignmentGroupsActionName = "activate-assignment-groups";

            // The name is trimmed and lower-cased before comparing. For example, "
            // Activate-Assignment-Groups " counts as the activation action itself and gets no
            // second activation call.
            if (actionName.Trim().ToLower() != activateAssignmentGroupsActionName)
            {
                // This call is made even when no group is inactive, in which case it receives an
                // empty id array. Additional parameters are always null here.
                var activateActionResult =
                    _empirumAssignmentGroupsActionsProvider.ExecuteAction(activateAssignmentGroupsActionName, grouIdsToActivate, null);

                result.AddRange(activateActionResult);
            }

            return result;
        }

        /// <summary>
        /// Returns true only when the Empirum provider knows the name. The ServiceStore provider is
        /// never asked.
        /// </summary>
        public bool IsExistAction(string actionName)
        {
            if (_empirumAssignmentGroupsActionsProvider.IsExistAction(actionName))
            {
                return true;
            }

            return false;
        }

        public void WaitingJobs(List<AsyncOperationResult> actionSyncOperations)
        {
            _empirumAssignmentGroupsActionsProvider.WaitingJobs(actionSyncOperations);
        }
    }
}
