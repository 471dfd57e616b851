/*
 * Saves a new action record: SaveAction copies the provider's operation id, contract id, name and
 * JSON payload into an ActionDetails object with status New, then writes its public properties as
 * the values of a single insert on UEMActionDetailsClass.
 */
using System;
using talnerex.SPS.DataLayer.Command;
using Valnonex.UEMConsole.Contracts.Models.Actions;
using Valnonex.UEMConsole.Contracts.Services.Actions;

namespace Valnonex.UEMConsole.BizLogic.Services.Actions
{
    public class ActionService: IUEMActionService
    {
        public void SaveAction(IUEMActionProvider action)
        {
            var actionDetails = new ActionDetails()
            {
                UEMActionDetailsId = action.ActionMetadata.OperationId,
                CreatedDate = DateTime.UtcNow,
                ActionData = action.JsonMetadata,
                ActionContractId = action.ActionMetadata.ActionContractId,
                ActionName = action.ActionMetadata.OperationName,
                ModifiedDate = DateTime.UtcNow,
                ActionStatus = (int) UEMActionStatus.New,
                Active = true,
                GroupActionsId = null
            };

            var command = new InsertQueryCommand("UEMActionDetailsClass");
            foreach (var property in typeof(ActionDetails).GetProperties())
                command.Values[property.Name == "UEMActionDetailsId" ? "ID" : property.Name] = property.GetValue(actionDetails);
            command.Execute();
        }
    }
}
