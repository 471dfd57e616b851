/*
 * Registers the create-time trigger rule, keeping AddComplianceRule's defaults of
 * AfterMainObjectCreate and ImmediateProcessing. It passes on only the execution mode and
 * condition read by the shared parameter handling.
 */
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.Hosting.Contracts;
using talnerex.SPS.ComplianceRules.Base.Core.Pickups;
using talnerex.SPS.DataLayer.Schema.Internal;
using System.Collections.Generic;

namespace Valnonex.DWP.Workflows.BizLogic.PostReleaseActions
{
    public class ItemCreatedTriggerPostReleaseAction : CreateUpdateTriggerPostReleaseAction
    {
        public ItemCreatedTriggerPostReleaseAction(IDependencyResolver resolver) : base(resolver)
        {
        }

        protected override void CreateComplianceRule(FlowXamlInfo flowInfo, IDataDefinition dataDefinition, List<IConfigurationItem> configurationItems,
            SPSComplianceRulePickupExecutionMode executionMode, ConditionItem condition)
        {
            // The named executionMode argument skips conditionType and processingOptionValue, so
            // both keep their default values.
            AddComplianceRule(dataDefinition, configurationItems, flowInfo, condition, executionMode: executionMode);
        }
    }
}
