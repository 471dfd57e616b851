/*
 * Action that removes software packages from one assignment group on the Empirum server. Execute
 * first requires the metadata Id to parse as a non-empty GUID, then loads the group and reads the
 * software ids from AdditionalParams as a JSON array of GUIDs. It loads those packages from the
 * service store and passes both the group and the packages to UnassignSoftwares. Any failed check,
 * a missing group or an empty id list ends the action without effect.
 */
using System;
using System.Linq;
using Valnonex.UEMConsole.Domain.Models;
using Valnonex.UEMConsole.Contracts.Models.OperationsResults;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Common.Models.Enums;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Newtonsoft.Json;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.AssignmentGroup
{
    public class EmpirumActionAssignmentGroupUnassignSoftwares : EmpirumActionBase
    {
        public EmpirumActionAssignmentGroupUnassignSoftwares(IDependencyResolver resolver,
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
                Guid result;
                // An Id that is not a GUID, or is Guid.Empty, skips the group lookup entirely.
                if (Guid.TryParse(executeObject.Id, out result) && result != Guid.Empty)
                {
                    var group = _serviceStoreAssignmentService.Get(executeObject.Id);
                    if (group == null)
                        return;

                    var currentSoftwaresForUnassignIds = JsonConvert.DeserializeObject<System.Collections.Generic.IEnumerable<Guid>>(executeObject.AdditionalParams);
                    if (currentSoftwaresForUnassignIds.Count() == 0)
                        return;

                    var softwares = _serviceStoreSoftwareService.Get(currentSoftwaresForUnassignIds.Select(x => x.ToString()));
                    UnassignSoftwares(group, softwares);
                }
            }
        }

        /// <summary>
        /// Returns true when no packages remain to unassign, and false when the group has no
        /// Empirum id, because that id is the parent of the relation.
        /// </summary>
        private bool UnassignSoftwares(UEMAssignmentGroupDomain group, System.Collections.Generic.IEnumerable<UEMSoftwareDomain> softwares)
        {
            if (softwares == null || softwares.Count() == 0)
            {
                return true;
            }
            if (!group.EmpirumId.HasValue)
                return false;

            // Makes up to three attempts and ends on the first SUCCESS. If all three calls return
            // any other status, the method returns false.
            for (var iter = 0; iter < 3; iter++)
            {
                // Softwares are matched on Empirum by EmpirumObjectId.
                if (_empirumSoftwareService.DeleteRelationFromParent(
                                                    softwares.Select(x => x.EmpirumObjectId.ToString()),
                                                    group.EmpirumId.Value.ToString(),
                                                    ModelType.ASSIGNMENTGROUP).OperationResultStatus ==
                                                    OperationResultStatus.SUCCESS)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void SetDefaultMetadata()
        {
            // Base defaults come first so that the name and contract id set below replace them.
            base.SetDefaultMetadata();
            ActionMetadata.OperationName = "Unassign software packages to assignmment group on Empirum Server";
            ActionMetadata.ActionContractId = new Guid("B1784F99-BD22-497E-9BE8-89B2A9E00558");
        }
    }
}
