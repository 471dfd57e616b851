/*
 * Sends the current service-store state of an assignment group to the external system. Execute
 * checks the metadata type and IsRunable, reads the group by the metadata id and passes it to
 * _empirumAssignmentService.Update. Nothing is written back to the service store afterwards.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.Domain.Models;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.AssignmentGroup
{
    public class EmpirumActionAssignmentGroupUpdate : EmpirumActionBase
    {
        public EmpirumActionAssignmentGroupUpdate(IDependencyResolver resolver, ActionMetadataBase actionMetaData) : base(resolver, actionMetaData)
        {
        }

        public override void Execute()
        {
            if (!(ActionMetadata is ActionMetadataAssignmentGroup))
                return;

            var assignmentGroupData = ActionMetadata as ActionMetadataAssignmentGroup;

            if (IsRunable())
            {
                var assignmentGroup = _serviceStoreAssignmentService.Get(assignmentGroupData.Id);
                // No EmpirumId check is made here, so the group is handed over whether or not the
                // insert action has stored an external id.
                if (assignmentGroup == null)
                    return;
                _empirumAssignmentService.Update(assignmentGroup);
            }
        }

        protected override void SetDefaultMetadata()
        {
            base.SetDefaultMetadata();
            ActionMetadata.OperationName = "Update assignmment group on Empirum Server";
            ActionMetadata.ActionContractId = Guid.Parse("26F3BD1E-583D-47DD-A597-387A4474D8E4");
        }
    }
}
