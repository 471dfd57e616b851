/*
 * Creates an assignment group on the external system and writes back the id that system assigns.
 * Execute loads the group from the service store and inserts it through _empirumAssignmentService.
 * It then looks the group up again by Name, through the IAssignmentGroupService view of that
 * service, to obtain the new EmpirumId. Finally it saves that id onto the local record with
 * Update. The delete and assign actions here need EmpirumId, so they can only act on groups after
 * this step has stored it.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.Domain.Models;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.AssignmentGroup
{
    public class EmpirumActionAssignmentGroupInsert : EmpirumActionBase
    {
        public EmpirumActionAssignmentGroupInsert(IDependencyResolver resolver, ActionMetadataBase actionMetaData) : base(resolver, actionMetaData)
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
                if (assignmentGroup == null)
                    return;
                // The new external id is not taken from this call; the name lookup that follows is
                // how it is found.
                _empirumAssignmentService.Insert(assignmentGroup);
                //new ID from empirum
                var newId = ((IAssignmentGroupService)_empirumAssignmentService).GetByName(assignmentGroup.Name);
                // If no group with that name comes back, the local record keeps its EmpirumId
                // unchanged, and the delete and assign actions keep returning early for it.
                if (newId == null)
                    return;

                assignmentGroup.EmpirumId = newId.EmpirumId;
                // Persists the external id on the service-store side so later actions can address
                // the group remotely.
                _serviceStoreAssignmentService.Update(assignmentGroup);
            }
        }

        protected override void SetDefaultMetadata()
        {
            base.SetDefaultMetadata();
            ActionMetadata.OperationName = "Create assignmment group on Empirum Server";
            ActionMetadata.ActionContractId = Guid.Parse("DE9F237C-3935-46B7-8AF4-5ED9F4C52ED7");
        }
    }
}
