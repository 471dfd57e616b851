/*
 * Links software packages to an assignment group on the external system. Execute checks that the
 * metadata is assignment-group metadata and that IsRunable passes, then loads the group by id. It
 * parses AdditionalParams as a JSON array of software GUIDs, fetches those packages from the
 * service store and passes them to AssignSoftwares. AssignSoftwares sends the relation through
 * _empirumSoftwareService, with up to three attempts. The flow mirrors the device assignment
 * action, except that packages are identified remotely by EmpirumObjectId.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Common.Models.Enums;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.Contracts.Models.OperationsResults;
using Valnonex.UEMConsole.Domain.Models;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.AssignmentGroup
{
    public class EmpirumActionAssignmentGroupAssignSoftwares : EmpirumActionBase
    {
        public EmpirumActionAssignmentGroupAssignSoftwares(IDependencyResolver resolver,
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
                // A group id with no service-store record ends the action before the JSON is read.
                if (assignmentGroup == null)
                    return;
                var softIds = JsonConvert.DeserializeObject<IEnumerable<Guid>>(assignmentGroupData.AdditionalParams);
                // An empty id list stops here, so the software lookup is never called with nothing
                // to fetch.
                if (softIds.Count() == 0)
                    return;
                var softwares = _serviceStoreSoftwareService.Get(softIds.Select(x => x.ToString()));
                AssignSoftwares(assignmentGroup, softwares);
            }
        }

        /// <summary>
        /// Returns true for a null or empty package list. Returns false if the group lacks an
        /// EmpirumId or if no attempt reports Done. Packages are referenced by EmpirumObjectId, not
        /// by their service-store ids.
        /// </summary>
        private bool AssignSoftwares(UEMAssignmentGroupDomain group, IEnumerable<UEMSoftwareDomain> softwares)
        {
            if (softwares is null || softwares.Count() == 0)
                return true;
            if (!group.EmpirumId.HasValue)
                return false;

            // Up to three identical calls are made back to back; any status other than Done
            // triggers the next attempt, and the third failure falls through to false.
            for (int i = 0; i < 3; i++)
            {
                //external sync
                var result = _empirumSoftwareService.InsertRelationToParent(
                                                                            softwares.Select(x => x.EmpirumObjectId.ToString()),
                                                                            group.EmpirumId.Value.ToString(),
                                                                            ModelType.ASSIGNMENTGROUP
                                                                        );

                if (result.OperationResultStatus == OperationResultStatus.Done)
                {
                    return true;
                }
            }
            return false;
        }

        protected override void SetDefaultMetadata()
        {
            base.SetDefaultMetadata();
            ActionMetadata.OperationName = "Assign software packages to assignmment group on Empirum Server";
            ActionMetadata.ActionContractId = Guid.Parse("39164026-1B49-46C2-B039-2CC7A0B2E003");
        }
    }
}
