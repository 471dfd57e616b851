// Stand-in for the application platform: the arguments of a workflow started for a major incident proposal.
using Valnonex.Workflows.Contracts;

namespace Valnonex.ComplianceRules.BizLogic
{
    public class MajorIncidentProposalContexts
    {
        public ObjectActionContext[] ObjectContexts { get; set; }

        public int RelatedTicketsNumber { get; set; }
    }
}
