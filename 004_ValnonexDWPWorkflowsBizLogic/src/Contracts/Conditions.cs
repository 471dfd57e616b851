using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;

namespace Valnonex.DWP.Workflows.Contracts.DataContracts.Actions
{
    public enum LogicalOperator
    {
        And = 0,
        Or = 1
    }

    /// <summary>Comparison operators of conditions (designer conditions and trigger conditions).</summary>
    public enum ConditionOperator
    {
        Undefined = 0,
        Equal,
        NotEqual,
        Lesser,
        LesserOrEqual,
        Greater,
        GreaterOrEqual,
        StringContains,
        StringDoesNotContain,
        StringStartsWith,
        StringEndsWith,
        StringDoesNotEndWith,
        IsSet,
        IsNotSet,
        Is,
        IsNot,
        IsEmpty,
        IsNotEmpty,
        IsLessThan,
        IsLessOrEqual,
        IsGreaterThan,
        IsGreaterOrEqual,
        Contains,
        DoesNotContain,
        Within,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GreaterThanOrEqual,
        Inequal,
        NotContains,
        BeginsWith,
        BeginsNotWith,
        EndsWith,
        EndsNotWith
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes.Conditional
{
    using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;

    public interface ICondition
    {
    }

    /// <summary>One comparison: left operand, operator, right operand.</summary>
    public class Condition<T> : ICondition where T : class, IValueType
    {
        public T Left { get; set; }
        public T Right { get; set; }
        public ConditionOperator Operator { get; set; }
    }

    /// <summary>
    /// Comparisons and nested groups joined by one logical operator. In JSON an item with "Items" is a group,
    /// any other item a comparison of expressions.
    /// </summary>
    public class ConditionGroup : ICondition
    {
        public LogicalOperator LogicalOperator { get; set; }

        [JsonIgnore]
        public List<ICondition> Items { get; set; } = new List<ICondition>();

        [JsonProperty("Items")]
        private JArray ItemsJson
        {
            get => new JArray(Items.Select(JObject.FromObject));
            set => Items = value?.OfType<JObject>()
                .Select(o => o["Items"] != null ? (ICondition)o.ToObject<ConditionGroup>() : o.ToObject<Condition<ExpressionValueType>>())
                .ToList() ?? new List<ICondition>();
        }

        /// <summary>The comparisons of this group and its nested groups.</summary>
        public IEnumerable<Condition<ExpressionValueType>> GetConditions() =>
            Items.SelectMany(i => i is ConditionGroup g ? g.GetConditions() : new[] { i as Condition<ExpressionValueType> }).Where(c => c != null);
    }
}
