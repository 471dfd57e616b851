/*
 * Links a set of devices to an assignment group on the external system. Execute accepts only
 * assignment-group metadata and loads the group from the service store. It reads the device ids as
 * a JSON array of GUIDs from AdditionalParams, loads those devices and hands both to
 * AssignDevices. AssignDevices pushes the parent relation through _empirumDeviceService, with up
 * to three attempts. The base class calls SetDefaultMetadata whenever ActionMetadata is assigned,
 * and that override stamps the operation name and contract id.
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
    public class EmpirumActionAssignmentGroupAssignDevices : EmpirumActionBase
    {
        public EmpirumActionAssignmentGroupAssignDevices(IDependencyResolver resolver, ActionMetadataBase actionMetaData) : base(resolver, actionMetaData)
        {
        }

        public override void Execute()
        {
            // Any other metadata type turns the action into a silent no-op, with nothing logged or
            // thrown.
            if (!(ActionMetadata is ActionMetadataAssignmentGroup))
                return;
            var assignmentGroupData = ActionMetadata as ActionMetadataAssignmentGroup;
            if (IsRunable())
            {
                var assignmentGroup = _serviceStoreAssignmentService.Get(assignmentGroupData.Id);
                if (assignmentGroup == null)
                    return;
                // AdditionalParams must hold a JSON array of GUID strings, and an empty array ends
                // the action before any device lookup.
                var devicesIds = JsonConvert.DeserializeObject<IEnumerable<Guid>>(assignmentGroupData.AdditionalParams);
                if (devicesIds.Count() == 0)
                    return;
                // Ids reach the device lookup as Guid.ToString() text, which is the lowercase
                // hyphenated form.
                var devices = _serviceStoreDeviceService.Get(devicesIds.Select(x => x.ToString()));

                AssignDevices(assignmentGroup, devices);
            }
        }

        /// <summary>
        /// Returns true when there is nothing to assign. Returns false when the group has no
        /// EmpirumId yet, since no relation can be made, or when all three attempts fail. Each
        /// device contributes its EmpirumClientId and the group its EmpirumId, both as strings.
        /// </summary>
        private bool AssignDevices(UEMAssignmentGroupDomain group, IEnumerable<UEMDeviceDomain> devices)
        {
            if (devices is null || devices.Count() == 0)
                return true;
            if (!group.EmpirumId.HasValue)
                return false;

            // The full device list is resent on every attempt, with no pause between calls; the
            // loop returns at the first Done status, so at most three calls are made.
            for (int i = 0; i < 3; i++)
            {
                //external sync
                var result = _empirumDeviceService.InsertRelationToParent(
                                                                            devices.Select(x => x.EmpirumClientId.ToString()),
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
            ActionMetadata.OperationName = "Assign devices to assignmment group on Empirum Server";
            ActionMetadata.ActionContractId = Guid.Parse("9FA3676E-8AF1-4180-89C5-A4829F40D1D9");
        }
    }
}
