/*
 * Registers the update-time trigger rule using the same parameter reading as the create trigger.
 * The rule fires on ChangeOnMainObject with ControlledUpdate processing, so its name ends in "-
 * Update".
 */
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.Hosting.Contracts;
using talnerex.SPS.ComplianceRules.Base.Core.Pickups;
using talnerex.SPS.DataLayer.Schema.Internal;
using System.Collections.Generic;

namespace Valnonex.DWP.Workflows.BizLogic.PostReleaseActions
{
    public class ItemUpdatedTriggerPostReleaseAction : CreateUpdateTriggerPostReleaseAction
    {
        public ItemUpdatedTriggerPostReleaseAction(IDependencyResolver resolver) : base(resolver)
        {
        }

        protected override void CreateComplianceRule(FlowXamlInfo flowInfo, IDataDefinition dataDefinition, List<IConfigurationItem> configurationItems,
            SPSComplianceRulePickupExecutionMode executionMode, ConditionItem condition)
        {
            // conditionType is passed by position after condition, while processingOptionValue and
            // executionMode are named. Any other optional parameter keeps its default.
            AddComplianceRule(dataDefinition, configurationItems, flowInfo, condition,
                SPSComplianceRulePickupConditionType.ChangeOnMainObject, processingOptionValue: SPSComplianceRulePickupProcessingMode.ControlledUpdate,
                executionMode: executionMode);
        }
    }
}
