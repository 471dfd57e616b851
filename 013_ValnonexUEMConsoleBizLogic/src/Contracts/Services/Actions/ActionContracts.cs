/*
 * Declares the contracts for running named actions on objects. A factory checks whether an action
 * name exists, runs it for a set of IDs and returns a list of AsyncOperationResult, the same list
 * type its WaitingJobs method takes. Each action provider carries an ActionMetadataBase that says
 * what it runs on and who asked for it, and a device manager creates, executes and lists provider
 * instances. Switching devices on or off on the distribution server has its own service that
 * answers with operation results.
 */
using System;
using System.Collections.Generic;
using Valnonex.UEMConsole.Contracts.Models.Actions.Empirum;
using Valnonex.UEMConsole.Contracts.Models.OperationsResults;
using Valnonex.UEMConsole.Domain.Models.Enums;

namespace Valnonex.UEMConsole.Contracts.Services.Actions
{
    /// <summary>
    /// Runs named actions on a set of objects.
    /// </summary>
    public interface IActionsFactory
    {
        List<AsyncOperationResult> ExecuteAction(string actionName, Guid[] ids, string additionalParams = null);

        /// <summary>
        /// Lets a caller check a name before passing it to ExecuteAction.
        /// </summary>
        bool IsExistAction(string actionName);

        void WaitingJobs(List<AsyncOperationResult> actionSyncOperations);
    }

    /// <summary>
    /// One executable action with its metadata.
    /// </summary>
    public interface IUEMActionProvider
    {
        ActionMetadataBase ActionMetadata { get; set; }

        string JsonMetadata { get; set; }

        void Execute();

        bool IsRunable();
    }

    public interface IUEMActionService
    {
        void SaveAction(IUEMActionProvider action);
    }

    public interface IUEMActionsDeviceManager
    {
        IUEMActionProvider CreateActionInstance(Type type, ActionMetadataBase actionData);

        AsyncOperationResult Execute(IUEMActionProvider action);

        List<IUEMActionProvider> GetLastActions();
    }

    /// <summary>
    /// Switches devices on or off on the distribution server.
    /// </summary>
    public interface IEmpirumDeviceActionService
    {
        BaseOperationResult Activate(EmpirumActivationDeviceData data);

        BaseOperationResult Deactivate(EmpirumActivationDeviceData data);
    }

    /// <summary>
    /// What an action runs on and who asked for it.
    /// </summary>
    public class ActionMetadataBase
    {
        public ActionMetadataBase()
        {
            // Each new metadata object gets a fresh random OperationId, so two actions created
            // without setting it differ; a caller that needs a known ID sets the property after
            // construction.
            OperationId = Guid.NewGuid();
        }

        public Guid OperationId { get; set; }
        public string OperationName { get; set; }
        public Guid ActionContractId { get; set; }
        public string Id { get; set; }
        public string AdditionalParams { get; set; }
        /// <summary>
        /// A delegate from object to string; it is null unless a caller sets it.
        /// </summary>
        public Func<object, string> StartAction { get; set; }
        public UEMManagementSystemTypeDomain TargetSource { get; set; }
    }

    public class AsyncOperationResult
    {
        /// <summary>
        /// No constructor sets these, so a new instance starts not completed, with an empty GUID
        /// and a null name.
        /// </summary>
        public bool Completed { get; set; }
        public Guid OperationId { get; set; }
        public string OperationName { get; set; }
    }
}
