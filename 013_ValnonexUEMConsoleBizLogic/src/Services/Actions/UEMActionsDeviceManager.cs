/*
 * Creates action objects by reflection, runs them, persists them, and keeps every executed action
 * in memory. Actions run synchronously, yet the result returned to the caller is always marked not
 * completed. The result carries the operation id and name taken from the action's metadata.
 */
using System;
using System.Collections.Generic;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions
{
    public class UEMActionsDeviceManager : IUEMActionsDeviceManager
    {
        #region Private Fields

        private readonly IUEMActionService _actionService;
        /// <summary>
        /// Holds every action executed through this instance, and the class itself never removes
        /// entries.
        /// </summary>
        private readonly List<IUEMActionProvider> _actions;
        private IDependencyResolver _resolver;

        #endregion

        #region Public Constructors

        public UEMActionsDeviceManager(IDependencyResolver resolver, IUEMActionService actionService)
        {
            _actionService = actionService;
            _actions = new List<IUEMActionProvider>();
            _resolver = resolver;
        }

        #endregion

        /// <summary>
        /// The type must have a public constructor taking (IDependencyResolver,
        /// ActionMetadataBase), as the ServiceStore actions do; otherwise Activator throws
        /// MissingMethodException.
        /// </summary>
        public IUEMActionProvider CreateActionInstance(Type type, ActionMetadataBase actionData)
        {
            return (IUEMActionProvider)Activator.CreateInstance(type, _resolver, actionData);
        }

        public AsyncOperationResult Execute(IUEMActionProvider action)
        {
            // If Execute throws, the action is neither saved nor recorded, and the exception
            // reaches the caller.
            action.Execute();
            _actionService.SaveAction(action);

            _actions.Add(action);
            // Reads metadata after Execute and SaveAction, so the metadata must be non-null by
            // then.
            return new AsyncOperationResult { Completed = false,
                OperationId = action.ActionMetadata.OperationId,
                OperationName = action.ActionMetadata.OperationName
            };
        }

        /// <summary>
        /// Returns the live internal list, not a copy, so later Execute calls change what the
        /// caller holds.
        /// </summary>
        public List<IUEMActionProvider> GetLastActions()
        {
            return _actions;
        }
    }
}
