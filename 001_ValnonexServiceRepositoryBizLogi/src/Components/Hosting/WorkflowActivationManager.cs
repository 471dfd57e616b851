/*
 * Records how stored workflow definitions came out of activation by running update commands
 * against the PLSLXamlComponentClassVersion class. Each method opens a SystemDataContext, builds
 * an UpdateQueryCommand from three parts: a column list, a value list whose AS aliases repeat
 * those columns in the same order, and a filter. It then binds parameters and executes the
 * command. Success and reset write the Activated status and clear LastError, while failure writes
 * NotActivated with the error text. The methods share no state, so their calls need no order.
 */
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using System;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using talnerex.SPS.DataLayer.Command;
using talnerex.SPS.DataLayer;
using Valnonex.ServiceRepository.BizLogic.Components.Execution;

namespace Valnonex.ServiceRepository.BizLogic.Components.Hosting
{
    public class WorkflowActivationManager : IProcessActivationManager
    {
        /// <summary>
        /// Marks the rows matched by whereExpression as Activated and clears LastError. A null
        /// filter is passed on as an empty string.
        /// </summary>
        public void ResetProcessStatus(string whereExpression = null)
        {
            using (new SystemDataContext())
            {
                // The status goes into the value list as its integer literal, while the timestamps
                // are bound as parameters.
                var resetStatusCmd = new UpdateQueryCommand(SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLXamlComponentClassVersion"), "[LastActivationStatus], [LastActivation], [LastError], [PublishedDate]",
                    string.Format("{0}", (int)ProcessActivationStatus.Activated) + " AS LastActivationStatus, @LastActivation AS LastActivation, NULL AS LastError, @PublishedDate AS PublishedDate",
                    whereExpression ?? string.Empty);
                // The time is read once, so LastActivation and PublishedDate receive the identical
                // UTC value.
                var publishedDate = DateTime.UtcNow;
                resetStatusCmd.AsqlParameters.Add("@LastActivation", talnerex.SPS.DataLayer.Schema.AttributeType.Date, publishedDate);
                resetStatusCmd.AsqlParameters.Add("@PublishedDate", talnerex.SPS.DataLayer.Schema.AttributeType.Date, publishedDate);
                resetStatusCmd.Execute();
            }
        }

        public void ReportProcessSuccess(Guid processDefinitionId)
        {
            // Local time is read here and turned to UTC with ToUniversalTime when bound, so the
            // stored value is UTC like the one ResetProcessStatus writes.
            var activationTime = DateTime.Now;

            using (new SystemDataContext())
            {
                var resetStatusCmd = new UpdateQueryCommand(SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLXamlComponentClassVersion"),
                    "[LastActivationStatus], [LastActivation], [LastError]",
                    string.Format("{0} AS LastActivationStatus, @LastActivation AS LastActivation, NULL AS LastError", (int)ProcessActivationStatus.Activated),
                    "ID = @ProcessDefinitionId");
                resetStatusCmd.AsqlParameters.Add("@ProcessDefinitionId", processDefinitionId);
                resetStatusCmd.AsqlParameters.Add("@LastActivation", talnerex.SPS.DataLayer.Schema.AttributeType.Date, activationTime.ToUniversalTime());
                resetStatusCmd.Execute();
            }
        }

        public void ReportProcessFailure(Guid processDefinitionId, string error)
        {
            var activationTime = DateTime.Now;
            using (new SystemDataContext())
            {
                // The UseWorkflowWorker = 0 condition limits the update to definitions whose base
                // row has that flag at zero. For a definition with any other value the command
                // matches no row, and its status stays as it was.
                var resetStatusCmd = new UpdateQueryCommand(SPSDataEngineSchemaReader.ClassGetIDFromName("PLSLXamlComponentClassVersion"),
                    "[LastActivationStatus], [LastActivation], [LastError]",
                    string.Format("{0} AS LastActivationStatus, @LastActivation AS LastActivation, @LastError AS LastError", (int)ProcessActivationStatus.NotActivated),
                    "ID = @ProcessDefinitionId AND T(PLSLXamlComponentClassBase).UseWorkflowWorker = 0");
                resetStatusCmd.AsqlParameters.Add("@ProcessDefinitionId", processDefinitionId);
                resetStatusCmd.AsqlParameters.Add("@LastActivation", talnerex.SPS.DataLayer.Schema.AttributeType.Date, activationTime.ToUniversalTime());
                // The error text is bound as a parameter rather than formatted into the value
                // list.
                resetStatusCmd.AsqlParameters.Add("@LastError", error);
                resetStatusCmd.Execute();
            }
        }
    }
}
