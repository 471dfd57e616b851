/*
 * Action that activates one assignment group on the Empirum server. Execute reads the group id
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
    public class EmpirumActionAssignmentGroupActivate : EmpirumActionBase
    {
        public EmpirumActionAssignmentGroupActivate(IDependencyResolver resolver,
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

                _empirumAssignmentService.Activate(group);
            }
        }

        protected override void SetDefaultMetadata()
        {
            // Base defaults are set first so that the name and contract id below overwrite them.
            base.SetDefaultMetadata();
            ActionMetadata.OperationName = "Activate empirum assignment groups";
            ActionMetadata.ActionContractId = new Guid("C9BB0AA3-8312-4F1E-B5BB-98322276B780");
        }
    }
}
