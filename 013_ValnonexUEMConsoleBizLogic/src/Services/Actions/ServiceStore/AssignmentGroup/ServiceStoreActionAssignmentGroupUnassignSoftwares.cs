/*
 * Removes software packages from one assignment group on the ServiceStore server. Execute reads
 * the group id and a JSON array of software GUIDs from the action metadata. It loads the group and
 * the matching packages through the base class's services, then asks the assignment service to
 * unassign them. A wrong metadata type, an unknown group or an empty list each end the run without
 * an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.Domain.Models;
using Newtonsoft.Json;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.ServiceStore.AssignmentGroup
{
    public class ServiceStoreActionAssignmentGroupUnassignSoftwares : ServiceStoreActionBase
    {
        public ServiceStoreActionAssignmentGroupUnassignSoftwares(IDependencyResolver resolver, ActionMetadataBase actionMetaData) 
            : base(resolver, actionMetaData)
        {
        }

        public override void Execute()
        {
            // Returns silently when the metadata is not the assignment-group kind.
            var actionMetadata = ActionMetadata as ActionMetadataAssignmentGroup;
            if (actionMetadata == null) return;

            if (IsRunable())
            {
                var group = _serviceStoreAssignmentService.Get(actionMetadata.Id);
                if (@group == null) return;

                // Zero GUIDs in AdditionalParams stops the run before the software lookup.
                var softwaresIds = JsonConvert.DeserializeObject<IEnumerable<Guid>>(actionMetadata.AdditionalParams);
                if (softwaresIds.Count() == 0) return;

                // Ids go to the software service as hyphenated Guid strings.
                var softwaresForUnassign = _serviceStoreSoftwareService.Get(softwaresIds.Select(x => x.ToString()));
                _serviceStoreAssignmentService.UnassignSoftwares(@group, softwaresForUnassign);
            }
        }

        /// <summary>
        /// Gives true for a null or empty package list and false otherwise.
        /// </summary>
        private bool UnassignSoftwares(UEMAssignmentGroupDomain group, IEnumerable<UEMSoftwareDomain> softwares)
        {
            if (softwares == null || softwares.Count() == 0) return true;

            return false;
        }

        /// <summary>
        /// Called from the base setter during construction, so the name and contract id are stamped
        /// on the metadata before Execute runs.
        /// </summary>
        protected override void SetDefaultMetaData()
        {
            base.SetDefaultMetaData();
            ActionMetadata.OperationName = "Unassign software packages to assignmment group on Empirum Server";
            ActionMetadata.ActionContractId = new Guid("E510883F-0331-4FCB-B978-C6FF9CD200E0");
        }
    }
}
