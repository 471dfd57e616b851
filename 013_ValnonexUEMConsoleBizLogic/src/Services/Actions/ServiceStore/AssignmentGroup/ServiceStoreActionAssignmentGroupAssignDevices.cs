/*
 * Assigns devices to one assignment group on the ServiceStore server, as an action object whose
 * services come from the base class. Execute takes the group id and a JSON list of device GUIDs
 * from the action metadata, then loads the group and the devices. It hands both to the assignment
 * service, and a missing group or an empty list ends the run without an error.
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
    public class ServiceStoreActionAssignmentGroupAssignDevices : ServiceStoreActionBase
    {
        public ServiceStoreActionAssignmentGroupAssignDevices(IDependencyResolver resolver, ActionMetadataBase actionMetaData) 
            : base(resolver, actionMetaData)
        {
        }

        public override void Execute()
        {
            // The cast gives null for metadata of any other type, so such an action returns
            // without doing anything.
            var actionMetadata = ActionMetadata as ActionMetadataAssignmentGroup;
            if (actionMetadata == null) return;

            if (IsRunable())
            {
                var group = _serviceStoreAssignmentService.Get(actionMetadata.Id);
                if (@group == null) return;

                // AdditionalParams must hold a JSON array of GUID strings. An empty array stops
                // the run here, before any device lookup or assignment call.
                var devices = JsonConvert.DeserializeObject<IEnumerable<Guid>>(actionMetadata.AdditionalParams);
                if (devices.Count() == 0) return;

                // Each Guid is turned into its standard hyphenated string because the device
                // service looks devices up by string ids.
                var devicesForAssign = _serviceStoreDeviceService.Get(devices.Select(x => x.ToString()));

                _serviceStoreAssignmentService.AssignDevices(@group, devicesForAssign);
            }
        }

        /// <summary>
        /// The base ActionMetadata setter calls this, even during construction, so the name and
        /// contract id are on the metadata before Execute can run.
        /// </summary>
        protected override void SetDefaultMetaData()
        {
            base.SetDefaultMetaData();
            ActionMetadata.OperationName = "Assign devices to assignmment group on ServiceStore Server";
            ActionMetadata.ActionContractId = new Guid("50251F1A-5616-47F7-BE55-4A43D8DBDF6A");
        }

        #region private methods 

        private bool AssignDevices(UEMAssignmentGroupDomain group, IEnumerable<UEMDeviceDomain> devices)
        {
            if (devices == null || devices.Count() == 0)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
