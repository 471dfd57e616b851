// Stand-in for the application platform: the arguments a compliance rule starts a workflow with.
using Valnonex.Workflows.Contracts;

namespace Valnonex.ComplianceRules.BizLogic
{
    public class ComplianceRuleActionContext
    {
        public ObjectActionContext[] ObjectContexts { get; set; }
    }
}
