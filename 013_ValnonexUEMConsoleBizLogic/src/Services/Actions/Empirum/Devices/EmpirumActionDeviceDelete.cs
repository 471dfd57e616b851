/*
 * Deletes a device on the external system. Execute checks for device metadata and IsRunable, then
 * loads the device from the service store by the metadata's Id string. It does not use the GUID
 * parse and where expression of the activate and deactivate actions. It then calls
 * _empirumDeviceService.Delete with the device's EmpirumClientId.
 */
using System;
using Valnonex.Hosting.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Models.Actions.Empirum;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.Devices
{
    public class EmpirumActionDeviceDelete : EmpirumActionBase
    {
        public EmpirumActionDeviceDelete(IDependencyResolver resolver, ActionMetadataDevice actionMetaData) : base(resolver, actionMetaData)
        {

        }

        public override void Execute()
        {
            if (!(ActionMetadata is ActionMetadataDevice))
                return;
            var deviceMetaData = ActionMetadata as ActionMetadataDevice;

            if (IsRunable())
            {
                // The id string is passed to Get as received, so no GUID format check happens at
                // this point.
                var device = _serviceStoreDeviceService.Get(deviceMetaData.Id);
                if (device == null)
                    return;
                _empirumDeviceService.Delete(device.EmpirumClientId.ToString());
            }
        }
        protected override void SetDefaultMetadata()
        {
            base.SetDefaultMetadata();
            ActionMetadata.OperationName = "Delete empirum devices";
            ActionMetadata.ActionContractId = Guid.Parse("67D93353-4414-4D1B-ABF4-97E16AA8BD2A");
        }
    }
}
