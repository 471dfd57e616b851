/*
 * Turns a released flow into compliance rules that start the flow's workflow. Execute first
 * removes the flow's earlier related rules and then calls the subclass hook ExecuteProcessing. The
 * create/update subclass reads the trigger parameters from the flow document and passes them to
 * CreateComplianceRule. That method in turn calls AddComplianceRule, which builds one rule record
 * with its type restrictions, start-workflow action and optional condition clauses, and persists
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.Behaviors;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.BizLogic.Services;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.NewDocument.Parameters;
using Valnonex.DWP.Workflows.Contracts.PostReleaseActions;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence.Contracts;
using talnerex.SPS.ComplianceRules.Actions.Common;
using talnerex.SPS.ComplianceRules.Actions.StartWorkflow;
using talnerex.SPS.ComplianceRules.Base.Core.Pickups;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.DWP.Workflows.BizLogic.PostReleaseActions
{
    public abstract class ComplianceRuleTriggerPostReleaseAction : IPostReleaseAction
    {
        /// <summary>
        /// Shared with subclasses so they can resolve configuration items, types and data
        /// definitions by name.
        /// </summary>
        protected readonly ISchemaService SchemaService;
        protected readonly DataLayer.Persistence.SpsRepository<ComplianceRules.BizLogic.Entities.ComplianceRuleRecord> ComplianceRuleRepository;
        private readonly ServiceRepository.BizLogic.Components.Repositories.IXamlComponentRepository _xamlComponentRepository;
        private readonly Contracts.Trigger.IComplianceRuleConditionsBuilder _complianceRuleConditionsBuilder;
        private readonly IComplianceRuleService _complianceRuleService;

        protected ComplianceRuleTriggerPostReleaseAction(IDependencyResolver resolver)
        {
            SchemaService = resolver.Get<ISchemaService>();
            _complianceRuleService = resolver.Get<IComplianceRuleService>();
            _xamlComponentRepository = resolver.Get<ServiceRepository.BizLogic.Components.Repositories.IXamlComponentRepository>();
            _complianceRuleConditionsBuilder = resolver.Get<Contracts.Trigger.IComplianceRuleConditionsBuilder>();
            // The repository is built here rather than resolved, bound to the
            // "SPSComplianceRuleType" name and the same schema service the subclasses use.
            ComplianceRuleRepository = new DataLayer.Persistence.SpsRepository<ComplianceRules.BizLogic.Entities.ComplianceRuleRecord>(resolver.Get<IDbProvider>(), resolver.Get<IDbRecordFactory>(), resolver.Get<IEntityBehaviorProvider>(), "SPSComplianceRuleType", SchemaService);
        }

        public abstract void ExecuteProcessing(FlowXamlInfo flowInfo, FlowDocument document);
        /// <summary>
        /// Entry point for the action: the flow-related removal always runs before
        /// ExecuteProcessing, so rules the subclass adds come after it.
        /// </summary>
        public void Execute(FlowXamlInfo flowInfo, FlowDocument document)
        {
            _complianceRuleService.RemoveFlowRelatedComplianceRules(flowInfo.Id);
            ExecuteProcessing(flowInfo, document);
        }

        protected void AddComplianceRule(IDataDefinition dataDefinition, List<IConfigurationItem> configurationItems, FlowXamlInfo flowInfo,
            ConditionItem condition = null,
            SPSComplianceRulePickupConditionType conditionType = SPSComplianceRulePickupConditionType.AfterMainObjectCreate,
            SPSComplianceRulePickupProcessingMode processingOptionValue = SPSComplianceRulePickupProcessingMode.ImmediateProcessing,
            SPSComplianceRulePickupExecutionMode executionMode = SPSComplianceRulePickupExecutionMode.InstantDataAccessRights,
            Func<ComplianceRules.BizLogic.Entities.ComplianceRuleRecord, int> addCustomConditions = null)
        {
            // Only AfterMainObjectCreate gives "Create"; any other condition type, such as
            // ChangeOnMainObject, gives "Update".
            var ruleNameSuffix = conditionType == SPSComplianceRulePickupConditionType.AfterMainObjectCreate ? "Create" : "Update";
            var complianceRule = ComplianceRuleRepository.RecordFactory.CreateRecord<ComplianceRules.BizLogic.Entities.ComplianceRuleRecord>(r =>
            {
                // Example: a flow named Onboarding with id 42 and the default condition type
                // yields "Trigger for Workflow Onboarding 42 - Create".
                r.ComplianceRule.Name = $"Trigger for Workflow {flowInfo.Name} {flowInfo.Id} - {ruleNameSuffix}";
                r.ComplianceRule.ExecutionMode = (int)executionMode;
                r.ComplianceRule.ProcessingMode = (int)processingOptionValue;
                r.ComplianceRule.GroupByAttribute = string.Empty;
                r.ComplianceRule.ConditionType = (int)conditionType;
                // Status is 2035 when the flow's status equals FlowBehavior.ActivatedStatus,
                // otherwise 2036.
                r.CommonBase.Status = flowInfo.Status == FlowBehavior.ActivatedStatus ? 2035 : 2036;
                r.ComplianceRule.DataDefinitionId = dataDefinition.ID;
                // With an empty list, neither a condition string nor restricted-type fragments are
                // set.
                if (configurationItems.Count > 0)
                {
                    // Example: items named A and B give "(UsedInTypeA IS NOT NULL OR UsedInTypeB
                    // IS NOT NULL)".
                    r.ComplianceRule.Condition = $"({string.Join(" OR ", configurationItems.Select(s => $"UsedInType{s.Name} IS NOT NULL"))})";
                    foreach (IConfigurationItem configurationItem in configurationItems)
                    {
                        // One restricted-type fragment is created per configuration item, holding
                        // only its ID.
                        var configurationItemFragment = r.RestrictedTypes.CreateFragment();
                        configurationItemFragment.ConfigurationItemId = configurationItem.ID;
                    }
                }

                // The callback may add its own clauses to the record and returns a number that is
                // handed to the condition builder as its third argument. Without a callback the
                // number is 0.
                var initialOperator = addCustomConditions?.Invoke(r) ?? 0;

                var actionFragment = r.ComplianceRuleActions.CreateFragment();
                actionFragment.Action = SPSComplianceRulePickupAction.Execute;
                actionFragment.ActionId = StartWorkflowAction.ActionId;
                actionFragment.LCID = 9;
                actionFragment.Adapter.SetValue("Configured", true);
                // A flow with no XamlObjectId looks up Guid.Empty; the returned component's Name
                // becomes the workflow to start.
                var xamlData = _xamlComponentRepository.Get(flowInfo.XamlObjectId ?? Guid.Empty);
                var startWorkflowTemplate = new StartWorkflowTemplate
                {
                    WorkflowName = xamlData.Name
                };
                actionFragment.Template = ActionTemplateFactory.SetActionTemplate(startWorkflowTemplate);

                // Condition clauses are built only when a condition item was supplied, after any
                // clauses from the callback.
                if (condition != null)
                {
                    _complianceRuleConditionsBuilder.BuildConditionClauses(condition, r, initialOperator);
                }
            });

            // The record is fully filled inside the factory lambda, so it is persisted in one Add
            // call.
            ComplianceRuleRepository.Add(ref complianceRule);
        }
    }

    /// <summary>
    /// Shared base for triggers configured through the flow document's trigger parameters "CI",
    /// "Condition" and "ProcessingTime".
    /// </summary>
    public abstract class CreateUpdateTriggerPostReleaseAction : ComplianceRuleTriggerPostReleaseAction
    {
        protected abstract void CreateComplianceRule(FlowXamlInfo flowInfo, IDataDefinition dataDefinition, List<IConfigurationItem> configurationItems,
            SPSComplianceRulePickupExecutionMode executionMode, ConditionItem condition);

        protected CreateUpdateTriggerPostReleaseAction(IDependencyResolver resolver) : base(resolver)
        {
        }

        public override void ExecuteProcessing(FlowXamlInfo flowInfo, FlowDocument document)
        {
            // Returns the first parameter with the given name; the 'as' cast gives null when no
            // parameter has that name or it is of another type.
            T GetParameter<T>(string name) where T : FlowItemParameter => document.Trigger.Parameters.FirstOrDefault(p => p.Name == name) as T;
            // Blank static values are skipped, and each remaining value is resolved by name to a
            // configuration item; "CI" must be present.
            var mainClassNames = GetParameter<FlowItemParameterExpressionBuilder>("CI")
                                   .StaticValues
                                   .Select(v => v.Value?.ToString())
                                   .Where(x => x.IsNotEmpty())
                                   .Select(s => SchemaService.GetConfigurationItemByName(s))
                                   .ToList()
                ;

            // Needs at least one item in the list: the type of the first item decides which data
            // definition the rule is attached to.
            var mainClassName = SchemaService.GetTypeByName(mainClassNames[0].Name).MainClassName;
            // The condition is optional; when it is missing, null is passed on and no condition
            // clauses are built.
            var condition = GetParameter<FlowItemParameterCondition>("Condition");
            // "ProcessingTime" must be present, but an empty value list falls back to 0.
            var processingTime = GetParameter<FlowItemParameterExpressionBuilder>("ProcessingTime").StaticValues.FirstOrDefault()?.EnumerationValue ?? 0;
            // A processing time of 0 maps to InstantDataAccessRights; any other value is cast
            // directly, e.g. enumeration value 3 becomes execution mode 3.
            CreateComplianceRule(flowInfo, SchemaService.GetDataDefinitionByName(mainClassName), mainClassNames, processingTime == 0 ? SPSComplianceRulePickupExecutionMode.InstantDataAccessRights : (SPSComplianceRulePickupExecutionMode)processingTime, condition?.Value);
        }
    }
}
