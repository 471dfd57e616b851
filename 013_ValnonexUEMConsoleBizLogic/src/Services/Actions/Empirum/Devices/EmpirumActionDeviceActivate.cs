/*
 * Activates one device on the external system. Execute requires device metadata and parses its Id
 * as a GUID. It finds the matching service-store device through a where expression on the object
 * id. It then builds activation data from AdditionalParams with BuildActivationDeviceData and
 * sends it with _empirumActionService.Activate.
 */
using System;
using System.Linq;
using Valnonex.Hosting.Contracts;
using Valnonex.SDK.Contracts;
using Valnonex.UEMConsole.Contracts.Models.Actions.Empirum;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Models.Enums.Empirum;
using Valnonex.UEMConsole.Contracts.Services.Actions;
using Valnonex.UEMConsole.Domain.Models;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions.Empirum.Devices
{
    public class EmpirumActionDeviceActivate : EmpirumActionBase
    {
        public EmpirumActionDeviceActivate(IDependencyResolver resolver, ActionMetadataDevice actionMetaData) : base(resolver, actionMetaData)
        {

        }

        public override void Execute()
        {
            if (!(ActionMetadata is ActionMetadataDevice))
                return;

            var deviceMetaData = ActionMetadata as ActionMetadataDevice;

            if (IsRunable())
            {
                // Guid.Parse throws FormatException if Id is not a GUID. Parsing first also means
                // the where expression receives the normalised lowercase hyphenated form.
                var id = Guid.Parse(deviceMetaData.Id);
                // SingleOrDefault returns null when no device matches and throws
                // InvalidOperationException if more than one does.
                var device = _serviceStoreDeviceService
                    .GetByWhereExpression($"[Expression-ObjectID] = '{id}'")
                    .SingleOrDefault();
                if (device == null)
                    return;

                var activationAction = EmpirumActionType.Activate;
                // With empty or null AdditionalParams this yields an inventory-only activation
                // that starts right away.
                var activationData = BuildActivationDeviceData(activationAction, device, deviceMetaData.AdditionalParams);

                _empirumActionService.Activate(activationData);
            }
        }

        protected override void SetDefaultMetadata()
        {
            base.SetDefaultMetadata();
            ActionMetadata.OperationName = "Activate empirum devices";
            ActionMetadata.ActionContractId = Guid.Parse("4C4427DD-1A1B-4E19-A117-EAC3066F720F");
        }
    }
}
