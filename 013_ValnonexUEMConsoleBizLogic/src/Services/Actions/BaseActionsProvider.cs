/*
 * Base for action providers that runs one action per id. The constructor connects a
 * UEMActionsDeviceManager to a new ActionService. Both helpers loop over the given ids and build
 * one metadata object per id, for a device or an assignment group, carrying the extra parameters,
 * the callback and the target system. They ask the manager for an action instance of the requested
 * type and execute it. Ids for which no instance is created are skipped, so the returned list can
 * be shorter than the input.
 */
using System;
using System.Collections.Generic;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.Domain.Models.Enums;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.Contracts.Services.Base;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Contracts.Services.ServiceStore;
using Valnonex.Persistence.Contracts;
using System.Web;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions
{
    public class BaseActionsProvider
    {
        public IUEMActionsDeviceManager UEMActionManager { get; set; }

        public BaseActionsProvider(IDependencyResolver resolver)
        {
            // Each provider gets its own manager and ActionService; the public setter lets the
            // manager be replaced after construction.
            UEMActionManager = new UEMActionsDeviceManager(resolver, new ActionService());
        }

        /// <summary>
        /// Results follow the order of deviceIds, and an empty array yields an empty list;
        /// DeviceDetails is left null in the metadata.
        /// </summary>
        protected List<AsyncOperationResult> BasicDeviceAction(Guid[] deviceIds, string additionalParams, Type actionType, Func<object, string> executorAction, UEMManagementSystemTypeDomain target)
        {
            var deviceActionResults = new List<AsyncOperationResult>();

            foreach (var deviceId in deviceIds)
            {
                var deviceParams = new ActionMetadataDevice()
                {
                    Id = deviceId.ToString(),
                    DeviceDetails = null,
                    AdditionalParams = additionalParams,
                    StartAction = executorAction,
                    TargetSource = target,
                };

                var action = UEMActionManager.CreateActionInstance(actionType, deviceParams);

                if (action != null)
                {
                    var deviceActionRes = UEMActionManager.Execute(action);
                    deviceActionResults.Add(deviceActionRes);
                }
            }

            return deviceActionResults;
        }

        /// <summary>
        /// Works like BasicDeviceAction, except that each id goes into assignment-group metadata
        /// with GroupDetails left null.
        /// </summary>
        protected List<AsyncOperationResult> BasicAssignmentGroupAction(Guid[] deviceIds, string additionalParams, Type actionType, Func<object, string> executorAction, UEMManagementSystemTypeDomain target)
        {
            var deviceActionResults = new List<AsyncOperationResult>();

            foreach (var deviceId in deviceIds)
            {
                var deviceParams = new ActionMetadataAssignmentGroup()
                {
                    Id = deviceId.ToString(),
                    GroupDetails = null,
                    AdditionalParams = additionalParams,
                    StartAction = executorAction,
                    TargetSource = target,
                };

                var action = UEMActionManager.CreateActionInstance(actionType, deviceParams);

                if (action != null)
                {
                    var groupActionRes = UEMActionManager.Execute(action);
                    deviceActionResults.Add(groupActionRes);
                }
            }

            return deviceActionResults;
        }
    }
}
