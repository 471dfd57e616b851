/*
 * Adds two fixed compliance rules for a flow, one on create and one on change, without reading the
 * flow document's trigger parameters. Both rules target the activity base data definition,
 * restricted to the incident activity type. Each rule gets two custom clauses from CreateCondition
 * followed by the shared start-workflow action. No condition item is passed, so only these clauses
 * describe when the rules apply.
 */
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.Hosting.Contracts;
using talnerex.SPS.ComplianceRules.Base.Core.Pickups;
using talnerex.SPS.DataLayer.Schema.Internal;
using System;
using System.Collections.Generic;

namespace Valnonex.DWP.Workflows.BizLogic.PostReleaseActions
{
    public class MajorIncidentTriggerPostReleaseAction : ComplianceRuleTriggerPostReleaseAction
    {
        private const string MainClassName = "SPSActivityClassBase";
        private const string ConfigurationItem = "SPSActivityTypeIncident";

        public MajorIncidentTriggerPostReleaseAction(IDependencyResolver resolver) : base(resolver)
        {
        }

        public override void ExecuteProcessing(FlowXamlInfo flowInfo, FlowDocument document)
        {
            // With this single item, the rule condition becomes
            // "(UsedInTypeSPSActivityTypeIncident IS NOT NULL)".
            var configurationItems = new List<IConfigurationItem>(1) { SchemaService.GetConfigurationItemByName(ConfigurationItem) };
            var dataDefinition = SchemaService.GetDataDefinitionByName(MainClassName);
            // The create rule starts its first clause with the Opening operator and the change
            // rule with Update; both use the default processing and execution modes.
            AddComplianceRules(flowInfo, SPSComplianceRulePickupConditionType.AfterMainObjectCreate, dataDefinition,
                configurationItems,
                SPSComplianceRulePickupOperators.Opening);
            AddComplianceRules(flowInfo, SPSComplianceRulePickupConditionType.ChangeOnMainObject, dataDefinition,
                configurationItems,
                SPSComplianceRulePickupOperators.Update);
        }

        private void AddComplianceRules(FlowXamlInfo flowInfo, SPSComplianceRulePickupConditionType conditionType, IDataDefinition dataDefinition,
            List<IConfigurationItem> configurationItems, SPSComplianceRulePickupOperators initialOperator)
        {
            // Adds the source clause at order 0 with the caller's operator and the status clause
            // at order 1 with NoOperand. It then returns 2, the number of clauses added.
            Func<ComplianceRules.BizLogic.Entities.ComplianceRuleRecord, int> createConditions = r =>
            {
                CreateCondition(r, order: 0, initialOperator, "MajorIncidentProposalSource");
                CreateCondition(r, order: 1, SPSComplianceRulePickupOperators.NoOperand, "MajorIncidentProposalStatus");
                return 2;
            };
            AddComplianceRule(dataDefinition: dataDefinition, configurationItems: configurationItems, flowInfo: flowInfo, conditionType: conditionType, addCustomConditions: createConditions);
        }

        /// <summary>
        /// Every clause gets the same value "0", clause condition 1, attribute id and condition
        /// start 0; only the order, operator and path suffix differ between calls.
        /// </summary>
        private static void CreateCondition(ComplianceRules.BizLogic.Entities.ComplianceRuleRecord r, int order, SPSComplianceRulePickupOperators @operator, string pathSuffix)
        {
            const string enumId = "BB6100B5-EB7C-F011-8FA5-005056807CE6";
            var ruleConditionClauseFragment = r.ConditionClauses.CreateFragment();
            ruleConditionClauseFragment.Value = "0";
            ruleConditionClauseFragment.Order = order;
            ruleConditionClauseFragment.ClauseCondition = 1;
            ruleConditionClauseFragment.Operator = (int)@operator;
            ruleConditionClauseFragment.AttributeId = Guid.Parse(enumId);
            ruleConditionClauseFragment.ConditionStart = 0;
            // The path is a fixed prefix, a dot and the suffix, for example ending in
            // ".MajorIncidentProposalStatus" for the second clause.
            ruleConditionClauseFragment.AttributePath = $"efe5ca42-998c-45e1-97b0-6234cd8f0e1e.{pathSuffix}";
            ruleConditionClauseFragment.ValueType = (int)talnerex.SPS.ComplianceRules.Base.Core.Pickups.SPSComplianceRulePickupValueType.Value;
        }
    }
}
