/*
 * Pushes an assignment group's distribution commands to the external system. Execute accepts only
 * assignment-group metadata and requires IsRunable. It loads the group from the service store by
 * the metadata id and passes the whole domain object to
 * _empirumAssignmentService.SetDistributionCommand. That service decides which commands are sent.
 * Unlike the other actions in this folder, the class is internal.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.AssignmentGroup
{
    internal class EmpirumActionAssignmentGroupSetDistributionCommands : EmpirumActionBase
    {
        public EmpirumActionAssignmentGroupSetDistributionCommands(IDependencyResolver resolver,
                                                            ActionMetadataBase actionMetaData) : base(resolver, actionMetaData)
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
                // Unlike Delete, no EmpirumId check is made; the loaded group is passed on as is,
                // and a missing group ends the action silently.
                if (assignmentGroup == null)
                    return;

                _empirumAssignmentService.SetDistributionCommand(assignmentGroup);
            }
        }

        protected override void SetDefaultMetadata()
        {
            base.SetDefaultMetadata();
            ActionMetadata.OperationName = "Set Distribution commands to assignmment group on Empirum Server";
            ActionMetadata.ActionContractId = Guid.Parse("FB1D27CD-76A7-4239-B3ED-D58E9807E1E6");
        }
    }
}
