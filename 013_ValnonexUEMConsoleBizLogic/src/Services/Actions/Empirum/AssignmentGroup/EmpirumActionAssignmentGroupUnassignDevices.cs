/*
 * Action that removes devices from one assignment group on the Empirum server. Execute loads the
 * group named in the metadata and reads the device ids from AdditionalParams as a JSON array of
 * GUIDs. It then loads those devices from the service store and passes both the group and the
 * devices to UnassignDevices. It stops without effect on metadata of another type, a failed
 * IsRunable check, a missing group or an empty id list.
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
    public class EmpirumActionAssignmentGroupUnassignDevices : EmpirumActionBase
    {
        public EmpirumActionAssignmentGroupUnassignDevices(IDependencyResolver resolver,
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

                // AdditionalParams must hold a JSON array of GUID strings.
                var currentDevicesForUnassignIds =
                    JsonConvert.DeserializeObject<System.Collections.Generic.IEnumerable<Guid>>(
                        executeObject.AdditionalParams);

                if (currentDevicesForUnassignIds.Count() == 0)
                    return;

                var devices = _serviceStoreDeviceService.Get(currentDevicesForUnassignIds.Select(x => x.ToString()));
                UnassignDevices(group, devices);
            }
        }

        /// <summary>
        /// Returns true when there is nothing to unassign, and false when the group has no Empirum
        /// id, because the relation is keyed on that id.
        /// </summary>
        private bool UnassignDevices(UEMAssignmentGroupDomain group, System.Collections.Generic.IEnumerable<UEMDeviceDomain> devices)
        {
            if (devices == null || devices.Count() == 0)
            {
                return true;
            }
            if (!group.EmpirumId.HasValue)
                return false;

            // Tries the delete up to three times and stops on the first SUCCESS. A failure
            // followed by a success gives true after two calls, and three failures give false.
            for (var iter = 0; iter < 3; iter++)
            {
                if (_empirumDeviceService.DeleteRelationFromParent(
                                                    devices.Select(x => x.EmpirumClientId.ToString()), group.EmpirumId.Value.ToString(),
                                                    ModelType.ASSIGNMENTGROUP).
                                                    OperationResultStatus == OperationResultStatus.SUCCESS)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void SetDefaultMetadata()
        {
            base.SetDefaultMetadata();
            ActionMetadata.OperationName = "Unassign devices to assignmment group on Empirum Server";
            ActionMetadata.ActionContractId = new Guid("26545EBD-87D9-4038-A90D-8262DB35D1B8");
        }
    }
}
