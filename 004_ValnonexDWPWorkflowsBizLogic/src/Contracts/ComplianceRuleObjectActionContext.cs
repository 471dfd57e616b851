using System;
using Valnonex.Workflows.Contracts;

namespace Valnonex.ServiceRepository.Contracts.DataContracts
{
    /// <summary>An object a compliance rule started a workflow for (an element of the trigger's ObjectContexts).</summary>
    [Serializable]
    public class ComplianceRuleObjectActionContext : ObjectActionContext
    {
        public Guid ComplianceRuleId { get; set; }
    }
}
