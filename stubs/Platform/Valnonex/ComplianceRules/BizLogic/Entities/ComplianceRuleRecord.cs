// Stand-in for the application platform (compliance rules): a compliance rule object (type SPSComplianceRuleType).
using Valnonex.Persistence.Contracts;

namespace Valnonex.ComplianceRules.BizLogic.Entities
{
    public class ComplianceRuleRecord : DbRecord
    {
        public ComplianceRuleFragment ComplianceRule => Adapter.GetFragment<ComplianceRuleFragment>();

        public CommonBaseFragment CommonBase => Adapter.GetFragment<CommonBaseFragment>();

        public FragmentList<RestrictedTypeFragment> RestrictedTypes => new FragmentList<RestrictedTypeFragment>(Adapter.GetMultiFragment<RestrictedTypeFragment>());

        public FragmentList<ComplianceRuleActionFragment> ComplianceRuleActions => new FragmentList<ComplianceRuleActionFragment>(Adapter.GetMultiFragment<ComplianceRuleActionFragment>());

        public FragmentList<ComplianceRuleConditionClauseFragment> ConditionClauses => new FragmentList<ComplianceRuleConditionClauseFragment>(Adapter.GetMultiFragment<ComplianceRuleConditionClauseFragment>());
    }
}
