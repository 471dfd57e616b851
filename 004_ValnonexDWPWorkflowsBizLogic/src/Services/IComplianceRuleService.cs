/*
 * Compliance rule operations keyed by flow id; FlowBehavior calls them when a flow is removed or
 * changes status.
 */
using System;

namespace Valnonex.DWP.Workflows.BizLogic.Services
{
    public interface IComplianceRuleService
    {
        void RemoveFlowRelatedComplianceRules(Guid flowId);

        void SetFlowComplianceRuleStatus(Guid flowId, bool isActive);
    }
}
