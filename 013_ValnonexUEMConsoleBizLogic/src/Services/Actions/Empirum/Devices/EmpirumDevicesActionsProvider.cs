/*
 * Maps device action names to handlers for the external system. The constructor fills a dictionary
 * that maps the names activate, deactivate and delete to private methods. ExecuteAction looks up
 * the name and calls the handler with the device ids and additional parameters. Each handler
 * delegates to the inherited BasicDeviceAction, passing the matching action class, a metadata
 * callback that returns null, and the Empirum management-system value.
 */
using System;
using System.Collections.Generic;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Models.Actions.Empirum;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Domain.Models.Enums;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.Devices
{
    public class EmpirumDevicesActionsProvider : BaseActionsProvider, IActionsFactory
    {
        /// <summary>
        /// Keys use the default case-sensitive ordinal string comparison, so a request for
        /// "Activate" is not found.
        /// </summary>
        private readonly Dictionary<string, Func<Guid[], string, List<AsyncOperationResult>>> _actions;

        public EmpirumDevicesActionsProvider(IDependencyResolver resolver) : base(resolver)
        {
            _actions = new Dictionary<string, Func<Guid[], string, List<AsyncOperationResult>>>
            {
                {"activate", ActivateDevices },
                {"deactivate", DeactivateDevices },
                {"delete", DeleteDevices }
        };
        }

        public bool IsExistAction(string actionName)
        {
            return _actions.ContainsKey(actionName);
        }

        public List<AsyncOperationResult> ExecuteAction(string actionName, Guid[] ids, string aditionalParrams)
        {
            if (!IsExistAction(actionName))
            {
                // An unknown action yields an empty list rather than null or an exception, so
                // callers can iterate the result without checks.
                return new List<AsyncOperationResult>(); ;
            }
            var action = _actions[actionName];
            return action(ids, aditionalParrams);
        }

        private List<AsyncOperationResult> ActivateDevices(Guid[] deviceIds, string additionalParams)
        {
            // The three handlers differ only in the action type passed; the callback returns null
            // for any metadata action it receives.
            return BasicDeviceAction(deviceIds, additionalParams, typeof(EmpirumActionDeviceActivate), (metaDataAction) => null, UEMManagementSystemTypeDomain.Empirum);
        }

        private List<AsyncOperationResult> DeactivateDevices(Guid[] deviceIds, string additionalParams)
        {
            return BasicDeviceAction(deviceIds, additionalParams, typeof(EmpirumActionDeviceDeactivate), (metaDataAction) => null, UEMManagementSystemTypeDomain.Empirum);
        }

        private List<AsyncOperationResult> DeleteDevices(Guid[] deviceIds, string additionalParams)
        {
            return BasicDeviceAction(deviceIds, additionalParams, typeof(EmpirumActionDeviceDelete), (metaDataAction) => null, UEMManagementSystemTypeDomain.Empirum);
        }

        /// <summary>
        /// The body is empty, so calling it neither waits nor changes the passed list.
        /// </summary>
        public void WaitingJobs(List<AsyncOperationResult> actionSyncOperations)
        {

        }

    }
}
