/*
 * Mirrors the removal of a ComputerRecord into Empirum: when the removal comes from a delete
 * request for the "UEM" application, the record's Id is passed to a "delete" action on an Empirum
 * devices actions provider, which the constructor builds once from the same dependency resolver.
 */
using System;
using Valnonex.AssetManager.BizLogic.Entities;
using Valnonex.Common;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts.DeleteEntity;
using Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.Devices;
using Valnonex.UEMConsole.Contracts.Services.Actions;

namespace Valnonex.UEMConsole.BizLogic.Behaviours
{
    public class UEMDevicesBehaviour : GenericEntityBehavior<ComputerRecord>
    {
        private IActionsFactory _empirumDevicesActionProvider;

        protected IDependencyResolver DependencyResolver { get; private set; }

        public UEMDevicesBehaviour(IDependencyResolver dependencyResolver)
        {
            DependencyResolver = Guard.NullArgument(dependencyResolver, "dependencyResolver");
            _empirumDevicesActionProvider = new EmpirumDevicesActionsProvider(dependencyResolver);
        }

        public override void OnRemoving(ComputerRecord dbRecord, BehaviorActionContext context)
        {
            var deleteObjectsRequest = context.Data as DeleteEntityObjectsRequest;
            // The `as` cast gives null for any other kind of context data, so those removals, and
            // requests for other applications (compared case-sensitively), leave Empirum
            // untouched.
            if (deleteObjectsRequest != null && deleteObjectsRequest.Application == "UEM")
            {
                DeleteEmpirumDevice(dbRecord.Id);
            }   
        }

        private void DeleteEmpirumDevice(Guid id)
        {
            // The action receives a one-element id array, so each removed record triggers its own
            // call.
            _empirumDevicesActionProvider.ExecuteAction("delete", new[] { id }, null);
        }
    }
}
