// Stand-in for the application platform (compliance rules): an action of a compliance rule.
using System;
using talnerex.SPS.ComplianceRules.Base.Core.Pickups;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ComplianceRules.BizLogic.Entities
{
    public class ComplianceRuleActionFragment : DbFragment
    {
        public ComplianceRuleActionFragment() : base("SPSComplianceRuleActions")
        {
        }

        public SPSComplianceRulePickupAction Action
        {
            get => (SPSComplianceRulePickupAction)Adapter.GetValue<int>(nameof(Action));
            set => Adapter.SetValue(nameof(Action), (int)value);
        }

        public Guid ActionId
        {
            get => Adapter.GetValue<Guid>(nameof(ActionId));
            set => Adapter.SetValue(nameof(ActionId), value);
        }

        public int LCID
        {
            get => Adapter.GetValue<int>(nameof(LCID));
            set => Adapter.SetValue(nameof(LCID), value);
        }

        public string Template
        {
            get => Adapter.GetValue<string>(nameof(Template));
            set => Adapter.SetValue(nameof(Template), value);
        }
    }
}
