/*
 * Removes devices from one assignment group on the ServiceStore server. Execute reads the group id
 * and a JSON list of device GUIDs from the action metadata. Unlike the assign action, it finds the
 * devices by building a where-expression over their object ids. It then passes the matched devices
 * to the assignment service. An unknown group or an empty list ends the run early.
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
    public class ServiceStoreActionAssignmentGroupUnassignDevices : ServiceStoreActionBase
    {
        public ServiceStoreActionAssignmentGroupUnassignDevices(IDependencyResolver resolver, ActionMetadataBase actionMetaData) 
            : base(resolver, actionMetaData)
        {
        }

        public override void Execute()
        {
            // Any other metadata type casts to null, so the action quietly does nothing.
            var actionMetadata = ActionMetadata as ActionMetadataAssignmentGroup;
            if (actionMetadata == null) return;


            if (IsRunable())
            {
                var group = _serviceStoreAssignmentService.Get(actionMetadata.Id);
                if (@group == null) return;

                // An empty GUID array returns here, which also keeps the filter below from being
                // built with an empty "in ()" list.
                var devicesIds = JsonConvert.DeserializeObject<IEnumerable<Guid>>(actionMetadata.AdditionalParams);
                if (devicesIds.Count() == 0) return;

                // For two ids A and B this builds "[Expression-ObjectID] in ('A','B')". Each Guid
                // is quoted in its default hyphenated form and joined with commas.
                var filter = string.Format("[Expression-ObjectID] in ({0})",
                    string.Join(",", devicesIds.Select(id => string.Concat("'", id, "'"))));
                
                var devicesForUnassign = _serviceStoreDeviceService.GetByWhereExpression(filter);
                _serviceStoreAssignmentService.UnassignDevices(@group, devicesForUnassign);
            }
        }

        /// <summary>
        /// Returns true only when the device list is null or empty.
        /// </summary>
        private bool UnassignDevices(UEMAssignmentGroupDomain group, IEnumerable<UEMDeviceDomain> devices)
        {
           
            if (devices == null || devices.Count() == 0) return true;

            return false;
        }

        /// <summary>
        /// Runs through the base ActionMetadata setter, so the operation name and this contract id
        /// are set when the object is built.
        /// </summary>
        protected override void SetDefaultMetaData()
        {
            base.SetDefaultMetaData();
            ActionMetadata.OperationName = "Unassign devices to assignmment group on ServiceStore Server";
            ActionMetadata.ActionContractId = new Guid("C9A8F63D-0C66-465A-A4AE-541905662F13");
        }
    }
}
