/*
 * Finds the compliance rules tied to a workflow by searching rule names for the flow id, then
 * deletes each rule or switches it on or off. After handling each rule, it invalidates that rule's
 * cache entry. Both public operations share one lookup-and-loop helper, which takes the per-rule
 * action as a delegate. The event service and the database provider are resolved lazily from the
 * resolver on first use, so construction does no lookup.
 */
using Valnonex.DWP.Workflows.Contracts.Services;
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;
using Valnonex.Hosting.Contracts;
using System.Data;

namespace Valnonex.DWP.Workflows.BizLogic.Services
{
    using talnerex.SPS.Contracts.ComplianceRules;
    using talnerex.SPS.DataLayer;
    using talnerex.SPS.ComplianceRules.Base.Core.Type;
    using talnerex.SPS.ComplianceRules.Actions.Common;

    public class ComplianceRuleService : IComplianceRuleService
    {
        private readonly Lazy<IComplianceRuleEventService> _complianceRuleEventService;
        private readonly Lazy<IDbProvider> _dbProvider;

        public ComplianceRuleService(IDependencyResolver resolver)
        {
            _complianceRuleEventService = new Lazy<IComplianceRuleEventService>(() => resolver.Get<IComplianceRuleEventService>());
            _dbProvider = new Lazy<IDbProvider>(() => resolver.Get<IDbProvider>());
        }

        public void RemoveFlowRelatedComplianceRules(Guid flowId)
        {
            // Each matched id is wrapped in a rule type, and its underlying data object is
            // deleted.
            ProcessFlowRelatedComplianceRules(flowId, (id) =>
            {
                var ruleType = new SPSComplianceRuleType(id);
                var type = ruleType.DataObject;
                type.Delete();
            });
        }

        public void SetFlowComplianceRuleStatus(Guid flowId, bool isActive)
        {
            ProcessFlowRelatedComplianceRules(flowId, (id) =>
            {
                // The boolean maps to Enabled when true and to Disabled when false.
                ComplianceRuleHelper.Enabled(_complianceRuleEventService.Value, id,
                    isActive ? ComplianceRuleEnableState.Enabled : ComplianceRuleEnableState.Disabled);
            });
        }

        private void ProcessFlowRelatedComplianceRules(Guid flowId, Action<Guid> fn)
        {
            // Reads the first selected column of every SPSComplianceRuleClassBase row whose Name
            // contains the flow id, as a Guid. The list is built before the loop, so the action
            // runs over a fixed set of ids. If the delegate throws for one id, that rule's cache
            // is not invalidated and the remaining ids are not processed.
            _dbProvider.Value.GetData("SPSComplianceRuleClassBase", "[Expression-ObjectID]", $"Name LIKE '%{flowId}%'", (DataRow r) => r.Field<Guid>(0))
                .ToList()
                .ForEach(id => { fn(id); _complianceRuleEventService.Value.InvalidateRuleCache(id); });
        }
    }
}
