// Stand-in for the application platform (compliance rules): a condition clause of a compliance rule.
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ComplianceRules.BizLogic.Entities
{
    public class ComplianceRuleConditionClauseFragment : DbFragment
    {
        public ComplianceRuleConditionClauseFragment() : base("SPSComplianceRuleConditionClause")
        {
        }

        public string Value
        {
            get => Adapter.GetValue<string>(nameof(Value));
            set => Adapter.SetValue(nameof(Value), value);
        }

        public string ValueExpression
        {
            get => Adapter.GetValue<string>(nameof(ValueExpression));
            set => Adapter.SetValue(nameof(ValueExpression), value);
        }

        public string AttributePath
        {
            get => Adapter.GetValue<string>(nameof(AttributePath));
            set => Adapter.SetValue(nameof(AttributePath), value);
        }

        public Guid AttributeId
        {
            get => Adapter.GetValue<Guid>(nameof(AttributeId));
            set => Adapter.SetValue(nameof(AttributeId), value);
        }

        public int Order
        {
            get => Adapter.GetValue<int>(nameof(Order));
            set => Adapter.SetValue(nameof(Order), value);
        }

        public int Group
        {
            get => Adapter.GetValue<int>(nameof(Group));
            set => Adapter.SetValue(nameof(Group), value);
        }

        public int ClauseCondition
        {
            get => Adapter.GetValue<int>(nameof(ClauseCondition));
            set => Adapter.SetValue(nameof(ClauseCondition), value);
        }

        public int Operator
        {
            get => Adapter.GetValue<int>(nameof(Operator));
            set => Adapter.SetValue(nameof(Operator), value);
        }

        public int ConditionStart
        {
            get => Adapter.GetValue<int>(nameof(ConditionStart));
            set => Adapter.SetValue(nameof(ConditionStart), value);
        }

        public int ValueType
        {
            get => Adapter.GetValue<int>(nameof(ValueType));
            set => Adapter.SetValue(nameof(ValueType), value);
        }
    }
}
