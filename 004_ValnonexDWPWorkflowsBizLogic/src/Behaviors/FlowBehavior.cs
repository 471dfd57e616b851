/*
 * Applies rules and side effects to flow records. Adding a flow needs a license for its entity
 * name and a valid flow name. Removing a flow cleans up the compliance rules or the engine
 * activation tied to its integration context. When a saved flow's status changes, its compliance
 * rules are switched on or off; if the flow has a XAML workflow, that workflow and its engine
 * activation are switched along with them. The services are resolved lazily, on first use.
 */
using System;
using System.Text.RegularExpressions;

using Valnonex.Common;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.BizLogic.Services;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.Services;
using Valnonex.DWP.Workflows.Persistence.BehaviourData;
using Valnonex.DWP.Workflows.Persistence.Entities;
using Valnonex.Hosting.Contracts;
using Valnonex.Persistence;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DWP.Workflows.BizLogic.Behaviors
{
    public class FlowBehavior : GenericEntityBehavior<FlowRecord>
    {
        private readonly ICertificationManager certificationManager;
        /// <summary>
        /// These integration context codes are compared with FlowFragment.IntegrationContext in
        /// OnRemoving to choose which cleanup runs.
        /// </summary>
        private const int ComplianceRuleIntegrationContext = 10003;
        private const int EngineActivationContext = 10005;
        /// <summary>
        /// The only status treated as activation in OnModified; a change to any other status counts
        /// as deactivation.
        /// </summary>
        internal const int ActivatedStatus = 3010;
        /// <summary>
        /// These are lazy so the resolver is asked only when a service is first needed; adding a
        /// flow never resolves them.
        /// </summary>
        private readonly Lazy<IComplianceRuleService> _complianceRuleService;
        private readonly Lazy<IXamlWorkflowService> _xamlWorkflowService;
        private readonly Lazy<IEngineActivationService> _engineActivationService;

        public FlowBehavior(IDependencyResolver resolver, ICertificationManager certificationManager)
        {
            this.certificationManager = certificationManager;
            _complianceRuleService = new Lazy<IComplianceRuleService>(resolver.Get<IComplianceRuleService>);
            _xamlWorkflowService = new Lazy<IXamlWorkflowService>(resolver.Get<IXamlWorkflowService>);
            _engineActivationService = new Lazy<IEngineActivationService>(resolver.Get<IEngineActivationService>);
        }

        public override void OnAdding(FlowRecord dbRecord, BehaviorActionContext context)
        {
            // The license is checked before base.OnAdding, so an unlicensed add fails before any
            // base step runs.
            if (!certificationManager.IsLicensed(dbRecord.EntityName))
                throw new PandoraException(false, "NoLicense", "The operation is not licensed. Either the certificate is absent or the license is expired.");

            base.OnAdding(dbRecord, context);

            ValidateName(dbRecord.FlowFragment.Name);
        }

        public override void OnRemoving(FlowRecord dbRecord, BehaviorActionContext context)
        {
            base.OnRemoving(dbRecord, context);

            // Any other integration context needs no cleanup and falls through.
            switch (dbRecord.FlowFragment.IntegrationContext)
            {
                case ComplianceRuleIntegrationContext:
					_complianceRuleService.Value.RemoveFlowRelatedComplianceRules(dbRecord.Id);
					break;
                case EngineActivationContext:
                    _engineActivationService.Value.RemoveEngineActivation(new FlowInfo { Id = dbRecord.Id, Name = dbRecord.FlowFragment.Name });
                    break;
            }
        }

        public override void OnModified(FlowRecord dbRecord, BehaviorActionContext context)
        {
            base.OnModified(dbRecord, context);

            var data = context.Data as FlowModifiedBehaviorData;
            // The method stops early only when the recorded old status equals the new one. Without
            // FlowModifiedBehaviorData the old status reads as null, so a non-null status still
            // goes on to the switching below.
            if (data?.OldStatus == dbRecord.FlowFragment.Status)
                return;

            // For example, a status of 3010 activates, and a change to any other status
            // deactivates.
            var isActivation = dbRecord.FlowFragment.Status == ActivatedStatus;
            _complianceRuleService.Value.SetFlowComplianceRuleStatus(dbRecord.FlowFragment.Id, isActivation);

            // Compliance rules are updated even when the flow has no XAML workflow; only the
            // workflow and engine steps are skipped.
            if (dbRecord.FlowFragment.XamlWorkflow == null)
                return;

            if (isActivation)
            {
                _xamlWorkflowService.Value.ActivateWorkflow(dbRecord.FlowFragment.XamlWorkflow.Value);
                _engineActivationService.Value.EnableEngineActivation(new FlowInfo { Name = dbRecord.FlowFragment.Name, Id = dbRecord.FlowFragment.Id });
            }
            else
            {
                _xamlWorkflowService.Value.DeactivateWorkflow(dbRecord.FlowFragment.XamlWorkflow.Value);
                _engineActivationService.Value.DisableEngineActivation(new FlowInfo { Name = dbRecord.FlowFragment.Name, Id = dbRecord.FlowFragment.Id });
            }
        }

        private static void ValidateName(string name)
        {
            if (name.IsNullOrEmpty())
                throw new PandoraException(false, "WorkflowNoName", "Cannot register workflow without Name.");

            // The class lists the allowed characters: dot, hyphen, underscore, digits, letters of
            // any script, whitespace, comma, semicolon, colon, parentheses and square brackets.
            // One character outside it fails the name, so "Flow-1 (draft)" passes and "Flow/1"
            // throws.
            if (Regex.IsMatch(name, @"[^\.\-_0-9\p{L}\s,;:\(\)\[\]]+"))
                throw new PandoraException(false, "NotAllowedChars", "Workflow name contains not allowed characters.");
        }
    }
}
