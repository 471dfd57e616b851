/*
 * Collects the display texts of one condition member by switching on the kind of value it holds. A
 * static value gives one text, and a dynamic value gives one text from the injected calculator
 * service. An expression value is split into its members, and each member is walked recursively,
 * so a nested expression flattens into one list in member order.
 */
using System.Collections.Generic;
using System.Linq;
using Valnonex.DWP.Workflows.BizLogic.Services;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Document;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Extensions;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes.Conditional.Function.ExpressionValueMember;

namespace Valnonex.DWP.Workflows.BizLogic.Schema
{
    /// <summary>
    /// The display strings of one member of a condition expression: a static value's text (an object's display
    /// string), an action output's path, or the members of a nested expression.
    /// </summary>
    public class ConditionDisplayValueExtractor : IConditionDisplayValueExtractor
    {
        private readonly IDisplayValueCalculatorService _displayValueCalculator;

        public ConditionDisplayValueExtractor(IDisplayValueCalculatorService displayValueCalculator)
        {
            _displayValueCalculator = displayValueCalculator;
        }

        /// <summary>
        /// A null member or a null value matches no case, so the result is an empty array.
        /// </summary>
        public string[] GetDisplayValue(ExpressionValueMember conditionMember, FlowDocumentModel flowDocumentModel, FlowActionPropertyInfo flowActionPropertyInfo) =>
            GetDisplayValues(conditionMember?.Value, flowDocumentModel, flowActionPropertyInfo).ToArray();

        private IEnumerable<string> GetDisplayValues(Contracts.IValueType value, FlowDocumentModel document, FlowActionPropertyInfo property)
        {
            switch (value)
            {
                case StaticObjectValueType staticValue:
                    var reference = staticValue.Value.ToStaticExpressionMemberEntityRefence();
                    // A value that converts to an entity reference shows that reference's display
                    // string, or its ID when there is no display string. Any other value shows its
                    // own ToString text, or null when the value is null.
                    return new[] { reference != null ? reference.DisplayString ?? reference.Id : staticValue.Value?.ToString() };
                case DynamicObjectValueType dynamicValue:
                    return new[] { _displayValueCalculator.GetDisplayValue(document, dynamicValue, property) };
                case ExpressionValueType expression:
                    return expression.ToExpressionValueMembers().SelectMany(m => GetDisplayValues(m.Value, document, property));
                default:
                    return Enumerable.Empty<string>();
            }
        }
    }
}
