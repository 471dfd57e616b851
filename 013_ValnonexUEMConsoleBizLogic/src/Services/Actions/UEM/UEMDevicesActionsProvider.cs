/*
 * Exposes device actions through IActionsFactory by delegating everything to a single Empirum
 * devices provider. Unknown action names raise an exception. Known names are run on the Empirum
 * provider, and its results are copied into a fresh list. Waiting for jobs is forwarded unchanged.
 */
using System;
using System.Collections.Generic;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.Devices;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.UEM
{
    public class UEMDevicesActionsProvider : IActionsFactory
    {
        private readonly IActionsFactory _empirumDevicesActionsProvider;

        public UEMDevicesActionsProvider(IDependencyResolver resolver)
        {
            _empirumDevicesActionsProvider = new EmpirumDevicesActionsProvider(resolver);
        }

        public List<AsyncOperationResult> ExecuteAction(string actionName, Guid[] ids, string additionalParams)
        {
            // Unlike the ServiceStore provider, an unknown name here throws instead of returning
            // an empty list.
            if (!IsExistAction(actionName))
            {
                throw new Exception("The action isn't implemented");
            }

            // Results are copied into a new list, so the caller does not get the Empirum
            // provider's own list.
            var result = new List<AsyncOperationResult>();

            result.AddRange(
                _empirumDevicesActionsProvider.ExecuteAction(
                    actionName, ids, additionalParams));

            return result;
        }

        public void WaitingJobs(List<AsyncOperationResult> actionSyncOperations)
        {
            _empirumDevicesActionsProvider.WaitingJobs(actionSyncOperations);
        }

        /// <summary>
        /// An action exists only if the Empirum devices provider reports it.
        /// </summary>
        public bool IsExistAction(string actionName)
        {
            if (_empirumDevicesActionsProvider.IsExistAction(actionName))
                {
                return true;
            }

            return false;
        }
    }
}
