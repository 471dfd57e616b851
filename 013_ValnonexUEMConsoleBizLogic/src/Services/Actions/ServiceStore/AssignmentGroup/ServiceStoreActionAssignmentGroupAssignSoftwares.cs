/*
 * Assigns software packages to one assignment group on the ServiceStore server. Execute reads the
 * group id and a JSON list of software GUIDs from the action metadata. It loads the group and the
 * packages through the base class's services, then calls the assignment service. Wrong metadata
 * type, an unknown group or an empty list each end the run silently.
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
    public class ServiceStoreActionAssignmentGroupAssignSoftwares : ServiceStoreActionBase
    {
        public ServiceStoreActionAssignmentGroupAssignSoftwares(IDependencyResolver resolver, ActionMetadataBase actionMetaData) 
            : base(resolver, actionMetaData)
        {
        }

        public override void Execute()
        {
            // Metadata that is not ActionMetadataAssignmentGroup makes the cast null, and the
            // action then does nothing.
            var actionMetadata = ActionMetadata as ActionMetadataAssignmentGroup;
            if (actionMetadata == null) return;

            if (IsRunable())
            {
                var group = _serviceStoreAssignmentService.Get(actionMetadata.Id);

                if (group == null) return;

                // The JSON must be an array of GUIDs. With zero entries the run stops before the
                // software service is queried.
                var softwares = JsonConvert.DeserializeObject<IEnumerable<Guid>>(actionMetadata.AdditionalParams);
                if (softwares.Count() == 0) return;

                // Guids are passed as their hyphenated string form, the form the software
                // service's Get accepts.
                var softwaresForAssign = _serviceStoreSoftwareService.Get(softwares.Select(x => x.ToString()));

                _serviceStoreAssignmentService.AssignSoftwares(@group, softwaresForAssign);
            }
        }

        #region private methods 

        /// <summary>
        /// Returns true only for a null or empty package list, and false for anything else.
        /// </summary>
        private bool AssignSoftwares(UEMAssignmentGroupDomain group, IEnumerable<UEMSoftwareDomain> softwares)
        {
            if (softwares == null || softwares.Count() == 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        /// <summary>
        /// The base setter invokes this, including from the base constructor. The contract id here
        /// comes from the base class's shared ContractId constant, not from a literal of its own.
        /// </summary>
        protected override void SetDefaultMetaData()
        {
            base.SetDefaultMetaData();
            ActionMetadata.OperationName = "Assign software packages to assignmment group on ServiceStore Server";
            ActionMetadata.ActionContractId = new Guid(ContractId);
        }
    }
}
