/*
 * Action that deactivates one assignment group on the Empirum server. Execute reads the group id
 * from assignment-group metadata, loads the group from the service store and hands it to the
 * Empirum assignment service. It returns without effect when the metadata is of another type, when
 * IsRunable is false, or when no group is found.
 */
using System;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Contracts.Models.OperationsResults;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.AssignmentGroup
{
    public class EmpirumActionAssignmentGroupDeactivate : EmpirumActionBase
    {
        public EmpirumActionAssignmentGroupDeactivate(IDependencyResolver resolver,
                                                      ActionMetadataBase actionMetaData) :
            base(resolver, actionMetaData)
        {
        }

        public override void Execute()
        {
            var executeObject = ActionMetadata as ActionMetadataAssignmentGroup;
            if (executeObject == null)
                return;

            if (IsRunable())
            {
                var group = _serviceStoreAssignmentService.Get(executeObject.Id);
                if (group == null)
                    return;

                _empirumAssignmentService.Deactivate(group);
            }
        }

        protected override void SetDefaultMetadata()
        {
            // Base defaults are set first so that the name and contract id below overwrite them.
            base.SetDefaultMetadata();
            ActionMetadata.OperationName = "Deactivate empirum assignment groups";
            ActionMetadata.ActionContractId = new Guid("086E5F79-C57F-4C72-9468-BCF82DA22AB6");
        }
    }
}
