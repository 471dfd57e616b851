// Stand-in for the application platform (compliance rules): the main class of a compliance rule.
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ComplianceRules.BizLogic.Entities
{
    public class ComplianceRuleFragment : DbFragment
    {
        public ComplianceRuleFragment() : base("SPSComplianceRuleClassBase")
        {
        }

        public string Name
        {
            get => Adapter.GetValue<string>(nameof(Name));
            set => Adapter.SetValue(nameof(Name), value);
        }

        public string Condition
        {
            get => Adapter.GetValue<string>(nameof(Condition));
            set => Adapter.SetValue(nameof(Condition), value);
        }

        public string GroupByAttribute
        {
            get => Adapter.GetValue<string>(nameof(GroupByAttribute));
            set => Adapter.SetValue(nameof(GroupByAttribute), value);
        }

        public int ExecutionMode
        {
            get => Adapter.GetValue<int>(nameof(ExecutionMode));
            set => Adapter.SetValue(nameof(ExecutionMode), value);
        }

        public int ProcessingMode
        {
            get => Adapter.GetValue<int>(nameof(ProcessingMode));
            set => Adapter.SetValue(nameof(ProcessingMode), value);
        }

        public int ConditionType
        {
            get => Adapter.GetValue<int>(nameof(ConditionType));
            set => Adapter.SetValue(nameof(ConditionType), value);
        }

        public Guid DataDefinitionId
        {
            get => Adapter.GetValue<Guid>(nameof(DataDefinitionId));
            set => Adapter.SetValue(nameof(DataDefinitionId), value);
        }
    }
}
