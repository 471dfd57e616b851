/*
 * Turns a tree of condition items from a flow document into a boolean expression string, in either
 * VB or SQL syntax. ToCondition is the entry point, and GetConditionGroupExpression recurses over
 * each group's nested items. Each group renders one comparison from its first left and first right
 * value, then joins it with the child results using "and" or "or". Each side's text comes from a
 * variable name, a function call rendered by the function service, or a static value turned into a
 * quoted or bare literal. Two operator tables, built in the constructor, map each
 * ConditionOperator to a template for its syntax.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.Code;
using Valnonex.DWP.Workflows.Contracts.DataContracts;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.NewDocument;
using Valnonex.DWP.Workflows.Contracts.Schema;

namespace Valnonex.DWP.Workflows.BizLogic.NewTransformation
{
    public class ConditionService : IConditionService
    {
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private IFunctionService _functionService;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private ISchemaAttributeService _schemaAttributeService;
        /// <summary>
        /// VB templates keyed by operator; the Type argument is only read by IsSet and IsNotSet,
        /// which pass it to the syntax service.
        /// </summary>
        private readonly Dictionary<ConditionOperator, Func<string, string, Type, string>> _vbConditionOperators;
        /// <summary>
        /// SQL templates keyed by operator; the pattern operators concatenate '%' onto the right
        /// operand, so that operand must already be a quoted SQL string or a column expression.
        /// </summary>
        private readonly Dictionary<ConditionOperator, Func<string, string, string>> _sqlConditionOperators;

        public ConditionService(IFunctionService functionService,
            ISyntaxService syntaxService, ISchemaAttributeService schemaAttributeService)
        {
            _functionService = functionService;
            _schemaAttributeService = schemaAttributeService;

            // Both tables hold the same fourteen operators, so any operator missing here fails at
            // the dictionary lookup in GetConditionGroupExpression for both syntaxes.
            _vbConditionOperators = new Dictionary<ConditionOperator, Func<string, string, Type, string>>
            {
                {
                    ConditionOperator.LessThan,
                    delegate(string a, string b, Type _) { return ToOperator("{0} < {1}", a, b); }
                },
                {
                    ConditionOperator.LessThanOrEqual,
                    delegate(string a, string b, Type _) { return ToOperator("{0} <= {1}", a, b); }
                },
                {
                    ConditionOperator.GreaterThan,
                    delegate(string a, string b, Type _) { return ToOperator("{0} > {1}", a, b); }
                },
                {
                    ConditionOperator.GreaterThanOrEqual,
                    delegate(string a, string b, Type _) { return ToOperator("{0} >= {1}", a, b); }
                },
                { ConditionOperator.Equal, delegate(string a, string b, Type _) { return ToOperator("{0} = {1}", a, b); } },
                {
                    ConditionOperator.Inequal,
                    delegate(string a, string b, Type _) { return ToOperator("{0} <> {1}", a, b); }
                },
                {
                    ConditionOperator.Contains,
                    delegate(string a, string b, Type _) { return ToOperator("{0}.ToString().Contains({1}.ToString())", a, b); }
                },
                {
                    ConditionOperator.NotContains,
                    delegate(string a, string b, Type _)
                    {
                        // Negation is written by comparing the Contains result with True using <>,
                        // instead of a Not prefix; the other Not variants below follow the same
                        // pattern.
                        return ToOperator("{0}.ToString().Contains({1}.ToString()) <> True", a, b);
                    }
                },
                {
                    ConditionOperator.BeginsWith,
                    delegate(string a, string b, Type _) { return ToOperator("{0}.ToString().StartsWith({1}.ToString())", a, b); }
                },
                {
                    ConditionOperator.BeginsNotWith,
                    delegate(string a, string b, Type _)
                    {
                        return ToOperator("{0}.ToString().StartsWith({1}.ToString()) <> True", a, b);
                    }
                },
                {
                    ConditionOperator.EndsWith,
                    delegate(string a, string b, Type _) { return ToOperator("{0}.ToString().EndsWith({1}.ToString())", a, b); }
                },
                {
                    ConditionOperator.EndsNotWith,
                    delegate(string a, string b, Type _) { return ToOperator("{0}.ToString().EndsWith({1}.ToString()) <> True", a, b); }
                },
                {
                    ConditionOperator.IsSet,
                    delegate(string a, string _, Type targetType)
                    {
                        // The syntax service builds the is-set test from the bracketed operand and
                        // the resolved type, and the whole result is bracketed again so it can be
                        // combined safely with and/or.
                        return syntaxService.GetIsSetExpression(a.WrapWithBrackets(), targetType).WrapWithBrackets();
                    }
                },
                {
                    ConditionOperator.IsNotSet,
                    delegate(string a, string _, Type targetType)
                    {
                        return syntaxService.GetIsNotSetExpression(a.WrapWithBrackets(), targetType).WrapWithBrackets();
                    }
                }
            };

            // Unlike the VB table, IsSet and IsNotSet here ignore the type and become plain "is
            // not null" and "is null" checks on the bracketed left operand.
            _sqlConditionOperators = new Dictionary<ConditionOperator, Func<string, string, string>>
            {
                {
                    ConditionOperator.LessThan,
                    delegate(string a, string b) { return ToOperator("{0} < {1}", a, b); }
                },
                {
                    ConditionOperator.LessThanOrEqual,
                    delegate(string a, string b) { return ToOperator("{0} <= {1}", a, b); }
                },
                {
                    ConditionOperator.GreaterThan,
                    delegate(string a, string b) { return ToOperator("{0} > {1}", a, b); }
                },
                {
                    ConditionOperator.GreaterThanOrEqual,
                    delegate(string a, string b) { return ToOperator("{0} >= {1}", a, b); }
                },
                { ConditionOperator.Equal, delegate(string a, string b) { return ToOperator("{0} = {1}", a, b); } },
                {
                    ConditionOperator.Inequal,
                    delegate(string a, string b) { return ToOperator("{0} <> {1}", a, b); }
                },
                {
                    ConditionOperator.Contains,
                    delegate(string a, string b) { return ToOperator("{0} like '%' + {1} + '%'", a, b); }
                },
                {
                    ConditionOperator.NotContains,
                    delegate(string a, string b) { return ToOperator("{0} not like '%' + {1} + '%'", a, b); }
                },
                {
                    ConditionOperator.BeginsWith,
                    delegate(string a, string b) { return ToOperator("{0} like {1} + '%'", a, b); }
                },
                {
                    ConditionOperator.BeginsNotWith,
                    delegate(string a, string b) { return ToOperator("{0} not like {1} + '%'", a, b); }
                },
                {
                    ConditionOperator.EndsWith,
                    delegate(string a, string b) { return ToOperator("{0} like '%' + {1}", a, b); }
                },
                {
                    ConditionOperator.EndsNotWith,
                    delegate(string a, string b) { return ToOperator("{0} not like '%' + {1}", a, b); }
                },
                {
                    ConditionOperator.IsSet,
                    delegate(string a, string _) { return string.Format("{0} is not null", a.WrapWithBrackets()); }
                },
                {
                    ConditionOperator.IsNotSet,
                    delegate(string a, string _) { return string.Format("{0} is null", a.WrapWithBrackets()); }
                }
            };
        }

        /// <summary>
        /// Both operands are passed through WrapWithBrackets before substitution, so compound
        /// operand expressions keep their grouping inside the operator.
        /// </summary>
        private static string ToOperator(string template, string a, string b)
        {
            return string.Format(template, a.WrapWithBrackets(), b.WrapWithBrackets());
        }

        /// <summary>
        /// The target defaults to VB. A null condition becomes a constant false expression, so a
        /// missing condition never matches.
        /// </summary>
        public string ToCondition(FlowDocument document, ConditionItem condition, Syntax target = Syntax.VB)
        {
            if (condition == null)
            {
                return GetFalseValue(target);
            }

            return GetConditionGroupExpression(document, condition, target);
        }

        /// <summary>
        /// Only SQL and VB are handled; any other Syntax value throws.
        /// </summary>
        private static string GetFalseValue(Syntax target)
        {
            switch (target)
            {
                case Syntax.SQL:
                    return "1 = 0";
                case Syntax.VB:
                    return "False";
                default:
                    throw new ArgumentOutOfRangeException("target", target, null);
            }
        }

        /// <summary>
        /// Precedence is variable name, then function, then static value. A variable name is
        /// returned bare, since it is an identifier rather than a literal.
        /// </summary>
        private string GetConditionSideValue(ExpressionBuilderValue item, Type type, Syntax target)
        {
            if (item == null)
            {
                return null;
            }

            if (!item.VariableName.IsNullOrEmpty())
            {
                return item.VariableName;
            }

            FunctionValue function = item.Function;
            if (function != null)
            {
                return _functionService.GetFunctionValue(function);
            }

            
            string value;
            // A JSON object value is read as a StaticValue. Its Value wins if it is non-null;
            // otherwise ObjectId is used, unless it is empty, in which case EnumerationValue is
            // used.
            if (item.Value is Newtonsoft.Json.Linq.JObject) {
                StaticValue staticValue = ((Newtonsoft.Json.Linq.JObject)item.Value).ToObject<StaticValue>();
                value = (staticValue.Value != null) ? staticValue.Value.ToString() : 
                (
                    staticValue.ObjectId.IsEmpty() ? staticValue.EnumerationValue.ToString() : staticValue.ObjectId.ToString()

                );

            } else {
                value = item.Value != null?item.Value.ToString(): null;
            }

            // In SQL, string and Guid sides are always quoted, even when they look numeric: "42"
            // becomes '42'. Embedded single quotes are doubled first.
            if (target == Syntax.SQL)
            {
                return type == typeof(string) || type == typeof(Guid)
                    ? (value?.Replace("'", "''")).Wrap("'")
                    : ToScalarLiteral(value, target);
            }

            // VB string literals escape embedded double quotes by doubling them before the value
            // is wrapped in quotes.
            if (type == typeof(string))
            {
                return (value?.Replace("\"", "\"\"")).Wrap("\"");
            }

            // In VB, a Guid is emitted as a Guid.Parse call on a quoted string, so the comparison
            // works against a Guid-typed operand.
            if (type == typeof(Guid))
            {
                return "Guid.Parse(\"" + value?.Replace("\"", "\"\"") + "\")";
            }

            return ToScalarLiteral(value, target);
        }

        /// <summary>
        /// Null, and anything that parses as an invariant-culture decimal, is returned unquoted.
        /// "True" or "false" stay bare only in VB. Everything else is quoted for the target: in
        /// SQL, O'Brien becomes 'O''Brien'.
        /// </summary>
        private static string ToScalarLiteral(string value, Syntax target)
        {
            if (value == null
                || decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _)
                || (target == Syntax.VB && bool.TryParse(value, out _)))
            {
                return value;
            }

            return target == Syntax.SQL
                ? value.Replace("'", "''").Wrap("'")
                : value.Replace("\"", "\"\"").Wrap("\"");
        }

        private string GetConditionGroupExpression(FlowDocument document, ConditionItem group, Syntax target)
        {
            var list = new List<string>();
            // Function items only get their descriptor and return type filled in for VB, so in SQL
            // they keep whatever Type they already had.
            if (target == Syntax.VB)
            {
                NormalizeInnerFunctions(group.Left);
                NormalizeInnerFunctions(group.Right);
            }

            // Only the first entry of Left and the first entry of Right are used; any further
            // entries are ignored. A group with no left value contributes only its child items.
            ExpressionBuilderValue leftValue = group.Left?.FirstOrDefault()?.Value;
            if (leftValue != null)
            {
                var rightValue = group.Right?.FirstOrDefault()?.Value;
                // A declared document variable's type wins. Otherwise the left value's own type is
                // used if set, else the right value's type, else String, and that fallback is
                // mapped through ToMostSuitableType.
                var type = document.GetVariable(
                        leftValue.VariableName)
                    ?.Type
                           ?? (leftValue.Type.IsSet()
                               ? leftValue.Type
                               : (rightValue?.Type ?? ParameterDataType.String)).ToMostSuitableType();
                string text;
                switch (target)
                {
                    case Syntax.SQL:
                        // In SQL, the left value must be a DynamicValueItemDescriptor, because the
                        // cast throws otherwise. The value of its last item is taken as the schema
                        // attribute id.
                        string id = ((DynamicValueItemDescriptor) leftValue).Items?.LastOrDefault()?.Value;

                            
                        // Guid.Empty is passed as the fallback for a missing or unparseable id.
                        // The attribute's InternalName becomes the column text, or null when no
                        // schema object is found.
                        text = _schemaAttributeService.GetSchemaObjectOrDefault(
                                ConvertHelper.ParseGuid(id, Guid.Empty))
                            ?.InternalName;
                        break;
                    case Syntax.VB:
                        text = GetConditionSideValue(leftValue, type, target);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("target", target, null);
                }

                // A left side that resolves to null, for example an unknown schema attribute,
                // throws with the whole group serialized to JSON for diagnosis.
                string leftSide = text 
                               ?? throw new PandoraException("Some left side expression is empty in " +
                                                             group.ToJson());
                // This is null when there is no right value, which IsSet and IsNotSet tolerate
                // because they ignore the second operand.
                string rightSide = GetConditionSideValue(rightValue, type, target);
                string item = target == Syntax.SQL
                    ? _sqlConditionOperators[group.ConditionOperator](leftSide, rightSide)
                    : _vbConditionOperators[group.ConditionOperator](leftSide, rightSide, type);
                list.Add(item);
            }

            // Child groups are rendered recursively with the same target and appended after this
            // group's own comparison, keeping their order.
            list.AddRange(group.Items.Select(i => GetConditionGroupExpression(document, i, target)));
            // Parts are bracketed only when there are several, so nested and/or groups keep their
            // precedence when joined. A single part is left as is, and an empty list joins to an
            // empty string.
            if (list.Count > 1)
            {
                list = (from c in list
                    select c.WrapWithBrackets()).ToList();
            }

            // Any logical operator other than And is treated as "or".
            string logicalOperator = group.LogicalOperator == LogicalOperator.And ? "and" : "or";
            return string.Join(logicalOperator.Wrap(" "), list);
        }

        /// <summary>
        /// Mutates the condition items in place. It looks up a missing function descriptor by name,
        /// then overwrites the item's Type with the function's return data type so the type
        /// resolution in GetConditionGroupExpression sees it.
        /// </summary>
        private void NormalizeInnerFunctions(ExpressionBuilderValueInfo[] part)
        {
            if (part == null)
            {
                return;
            }

            // Only items that carry a function are touched; plain variables and static values keep
            // their Type.
            foreach (ExpressionBuilderValue item in part.Select((ExpressionBuilderValueInfo p) => p.Value).Where((ExpressionBuilderValue i) => i.Function != null))
            {
                if (item.Function.Descriptor == null)
                {
                    item.Function.Descriptor = _functionService.GetFunction(item.Function.Name);
                }

                item.Type = item.Function.Descriptor.ReturnType.DataType;
            }
        }

    }
}
