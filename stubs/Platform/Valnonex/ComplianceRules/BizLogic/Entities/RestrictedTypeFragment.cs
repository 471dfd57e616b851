// Stand-in for the application platform (compliance rules): a type a compliance rule is restricted to.
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ComplianceRules.BizLogic.Entities
{
    public class RestrictedTypeFragment : DbFragment
    {
        public RestrictedTypeFragment() : base("SPSComplianceRuleClassRestrictedTypes")
        {
        }

        public Guid ConfigurationItemId
        {
            get => Adapter.GetValue<Guid>(nameof(ConfigurationItemId));
            set => Adapter.SetValue(nameof(ConfigurationItemId), value);
        }
    }
}
