/*
 * Turns a stored condition tree into a Visual Basic boolean expression for a workflow activity.
 * Build unwraps the placeholder into a ConditionGroup, gathers the context's output variables into
 * a map keyed by name, and BuildGroup walks the tree recursively, putting each group in
 * parentheses and joining its items with "and" or "or". Each leaf condition goes through
 * BuildExpression. It takes a target type from the left operand and resolves both operands to
 * text. It converts the right side through the syntax service and fills in the template for the
 * condition's operator from the table built in the constructor.
 */
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Code;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.Extensions;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.Parsing;
using Valnonex.DWP.Workflows.Contracts.Transformation;
using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes.Conditional;
using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes.Conditional.Function;
using Valnonex.DWP.Workflows.Contracts.Variables;
using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;
using Microsoft.VisualBasic.Activities;
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Valnonex.DWP.Workflows.BizLogic.Code.Parsing.ConditionParsers
{
    public class VbConditionExpressionParser : IVbConditionExpressionParser
    {
        private readonly ISyntaxService _syntaxService;

        /// <summary>
        /// Each template takes the left text, the right text and the left operand's type; an
        /// operator missing from this table makes the lookup in BuildExpression throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<ConditionOperator, Func<string, string, Type, string>> _conditionOperators;
        public VbConditionExpressionParser(ISyntaxService syntaxService) 
        {
            this._syntaxService = syntaxService;

            // Example: Lesser with "Count" and "CInt(x)" gives "(Count < CInt(x))"; the negated
            // string operators and IsNotSet compare the positive form with "<> True".
            _conditionOperators = new Dictionary<ConditionOperator, Func<string, string, Type, string>>
            {
                [ConditionOperator.Lesser] = (a, b, _) => $"({a} < {b})",
                [ConditionOperator.LesserOrEqual] = (a, b, _) => $"({a} <= {b})",
                [ConditionOperator.Greater] = (a, b, _) => $"({a} > {b})",
                [ConditionOperator.GreaterOrEqual] = (a, b, _) => $"({a} >= {b})",
                [ConditionOperator.Equal] = (a, b, _) => $"({a} = {b})",
                [ConditionOperator.NotEqual] = (a, b, _) => $"({a} <> {b})",
                [ConditionOperator.StringContains] = (a, b, _) => $"{a}.ToString().Contains({b}.ToString())",
                [ConditionOperator.StringDoesNotContain] = (a, b, _) => $"({a}.ToString().Contains({b}.ToString()) <> True)",
                [ConditionOperator.StringStartsWith] = (a, b, _) => $"{a}.ToString().StartsWith({b}.ToString())",
                [ConditionOperator.StringEndsWith] = (a, b, _) => $"{a}.ToString().EndsWith({b}.ToString())",
                [ConditionOperator.StringDoesNotEndWith] = (a, b, _) => $"({a}.ToString().EndsWith({b}.ToString()) <> True)",
                [ConditionOperator.Undefined] = (_, _, _) => $"",
                [ConditionOperator.IsSet] = (a, _, targetType) => this._syntaxService.GetIsSetExpression(a, targetType),
                [ConditionOperator.IsNotSet] = (a, _, targetType) => $"({this._syntaxService.GetIsSetExpression(a, targetType)} <> True)",

            };
        }

        public VisualBasicValue<bool> Build(ValuePlaceholder valuePlaceholder, TransformationContext context)
        {
            // Both casts must succeed for the placeholder's value, so a placeholder that does not
            // hold a condition group fails here before any text is built.
            var group = (ConditionGroup)((ConditionValueType)valuePlaceholder.ToValueType());
            var expression = this.BuildGroup(group, GetOutVariables(context));
            return new VisualBasicValue<bool>(expression);
        }

        private static IDictionary<string, Variable> GetOutVariables(TransformationContext context)
        {
            // ToDictionary throws ArgumentException if two output variables share a name.
            return context.OutputVariables.Select((OutputVariable s) => s.Variable).ToDictionary((Variable s) => s.Name, (Variable s) => s);
        }

        /// <summary>
        /// Builds a group expression and handles nesting, when a group is an item itself.
        /// </summary>
        /// <param name="group">The group to parse</param>
        /// <param name="context">Context to resolve referenced variables</param>
        public string BuildGroup(ConditionGroup group, TransformationContext context) => BuildGroup(group, GetOutVariables(context));

        /// <summary>
        /// Example: an And group holding conditions x and y plus an Or group of p and q gives "(x
        /// and y and (p or q))". An empty group gives "()", and any operator other than And becomes
        /// "or".
        /// </summary>
        private string BuildGroup(ConditionGroup group, IDictionary<string, Variable> variables)
        {
            var builder = new StringBuilder("(");
            string logicalOperator = group.LogicalOperator == LogicalOperator.And ? "and" : "or";
            foreach ((ICondition item, var index) in group.Items.WithIndex())
            {
                string itemExpression = item switch
                {
                    ConditionGroup conditionGroup => BuildGroup(conditionGroup, variables),
                    Condition<ExpressionValueType> expressionValueType => BuildExpression(expressionValueType, variables),
                    _ => throw new InvalidOperationException("Unknown ConditionItem type")
                };

                // add operators (and/or) except for the first item
                builder.Append(index > 0 ? " " + logicalOperator + " " + itemExpression : itemExpression);
            }

            builder.Append(")");
            return builder.ToString();
        }

        private string BuildExpression(Condition<ExpressionValueType> expressionValueType, IDictionary<string, Variable> variables)
        {
            // Only the first expression member of each side is used; a missing side or member
            // leaves the value null.
            var left = expressionValueType.Left?.ToExpressionValueMembers().FirstOrDefault()?.Value;
            var right = expressionValueType.Right?.ToExpressionValueMembers().FirstOrDefault()?.Value;

            // Only a dynamic variable contributes its declared type and a static Boolean gives
            // bool; every other left operand is treated as string, so the right side is then
            // passed through unconverted.
            Type sourceType = left switch
            {
                DynamicVariableValueType dVar => dVar.VariableType,
                StaticObjectValueType { Type: ParameterDataType.Boolean } => typeof(bool),
                _ => typeof(string),
            };

            var leftValue = ResolveValue(left, variables);
            // Static right values are quoted before conversion and variable names are not.
            // Example: left variable Count of type Int32 and static right "5" give CInt applied to
            // the quoted 5.
            var rightValue = right is null ? null : this._syntaxService.ChangeType(ResolveValue(right, variables), sourceType, right is not StaticObjectValueType);

            return this._conditionOperators[expressionValueType.Operator](leftValue, rightValue, sourceType);
        }

        /// <summary>
        /// A null value falls to the last arm, where value.GetType() throws NullReferenceException.
        /// </summary>
        private static string ResolveValue(IValueType value, IDictionary<string, Variable> variables) => value switch
        {
            StaticObjectValueType sValue => sValue.Value.ToStaticExpressionMemberEntityRefence()?.Id ?? sValue.Value.ToString(),
            DynamicVariableValueType dValue => variables[dValue.Variable].Name,
            _ => throw new InvalidOperationException($"Unknown IValueType: {value.GetType()}"),
        };
    }
}
