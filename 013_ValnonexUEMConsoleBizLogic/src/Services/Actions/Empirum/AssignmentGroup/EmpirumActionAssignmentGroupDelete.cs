/*
 * Removes an assignment group from the external system. Execute checks the metadata type and
 * IsRunable, loads the group from the service store and calls _empirumAssignmentService.Delete
 * with the group's EmpirumId. The service-store record itself is left untouched by this action.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.AssignmentGroup
{
    public class EmpirumActionAssignmentGroupDelete : EmpirumActionBase
    {
        public EmpirumActionAssignmentGroupDelete(IDependencyResolver resolver, ActionMetadataBase actionMetaData) : base(resolver, actionMetaData)
        {
        }

        public override void Execute()
        {
            if (!(ActionMetadata is ActionMetadataAssignmentGroup))
                return;
            var assignmentGroupData = ActionMetadata as ActionMetadataAssignmentGroup;

            if (IsRunable())
            {
                // The service-store copy supplies the external id that the remote delete needs.
                var assignmentGroup = _serviceStoreAssignmentService.Get(assignmentGroupData.Id);
                // A group that was never pushed out has no EmpirumId, so there is nothing to
                // delete remotely and the action ends quietly.
                if (assignmentGroup == null || !assignmentGroup.EmpirumId.HasValue)
                    return;
                //external sync
                _empirumAssignmentService.Delete(assignmentGroup.EmpirumId.ToString());
            }
        }

        protected override void SetDefaultMetadata()
        {
            base.SetDefaultMetadata();
            ActionMetadata.OperationName = "Delete assignmment group on Empirum Server";
            ActionMetadata.ActionContractId = Guid.Parse("4EE8A318-136E-4686-9DF0-24851B994540");
        }
    }
}
