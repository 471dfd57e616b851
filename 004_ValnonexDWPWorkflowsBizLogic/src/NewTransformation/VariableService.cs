/*
 * Creates and retypes the workflow variables a FlowDocument holds. Each pairs a FlowVariable
 * record with a System.Activities Variable<T> built by reflection for a type known only at run
 * time. GetOrAddVariable returns an existing variable by name or adds one, with an optional array
 * form and an optional VB default expression. SetType later swaps in a Variable<T> of a new type.
 * ComposeName builds the underscore-joined names that
 * FlowDocumentExtensions.GetParameterByVariable splits back apart.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.DataContracts.Actions;
using Valnonex.DWP.Workflows.Contracts.NewDocument;

namespace Valnonex.DWP.Workflows.BizLogic.NewTransformation
{
    internal static class VariableService
    {
        /// <summary>
        /// Unlike ToMostSuitableType, unmapped values such as YesNo, Enum, ObjectCondition and None
        /// fall back to object instead of throwing.
        /// </summary>
        private static Type ToVariableType(ParameterDataType dataType)
        {
            switch (dataType)
            {
                case ParameterDataType.Variant:
                    return typeof(string);
                case ParameterDataType.String:
                    return typeof(string);
                case ParameterDataType.Boolean:
                    return typeof(bool);
                case ParameterDataType.DateTime:
                    return typeof(DateTime);
                case ParameterDataType.Integer:
                    return typeof(int);
                case ParameterDataType.Single:
                    return typeof(float);
                case ParameterDataType.Decimal:
                    return typeof(decimal);
                case ParameterDataType.Guid:
                    return typeof(Guid);
                case ParameterDataType.Amount:
                    return typeof(decimal);
                case ParameterDataType.Money:
                    return typeof(string);
                case ParameterDataType.ObjectId:
                    return typeof(Guid);
                // Float maps to float, the same as in ToMostSuitableType.
                case ParameterDataType.Float:
                    return typeof(float);
                default:
                    return typeof(object);
            }
        }

        /// <summary>
        /// \W matches every character that is not a letter, digit or underscore.
        /// </summary>
        private static readonly Regex NonWordCharRegex = new Regex(@"\W", RegexOptions.Compiled);

        public static string ComposeName(params string[] parts)
        {
            // Null parts are dropped, and each non-word character becomes a double underscore
            // before the parts are joined with single underscores. For example, ("Step 1", "Name")
            // gives "Step__1_Name".
            return String.Join("_",  parts.Where(p => p != null).Select(p => NonWordCharRegex.Replace(p, "__")));
        }

        public static FlowVariable GetOrAddVariable(FlowDocument document, string name, ParameterDataType valueType = ParameterDataType.None, bool isArray = false, string defaultValueExpression = null)
        {
            // An existing variable is returned unchanged even when its type differs from valueType
            // or isArray.
            return document.GetVariable(name) ?? AddVariable(document, name, ToVariableType(valueType), isArray, defaultValueExpression);
        }

        public static FlowVariable GetOrAddVariable(FlowDocument document, string name, Type type, bool isArray = false, string defaultValueExpression = null)
        {
            return document.GetVariable(name) ?? AddVariable(document, name, type, isArray, defaultValueExpression);
        }

        private static FlowVariable AddVariable(FlowDocument document, string name, Type rawType, bool isArray, string defaultValueExpression)
        {
            // The array flag wraps the base type, so Integer with isArray gives Variable<int[]>.
            var type = isArray ? rawType.MakeArrayType() : rawType;
            // Variable<T> needs T at compile time, so the closed generic type is built and
            // instantiated by reflection.
            var xamlVariable = Activator.CreateInstance(typeof(System.Activities.Variable<>).MakeGenericType(type)) as System.Activities.Variable;
            xamlVariable.Name = name;
            if (defaultValueExpression != null)
            {
                // The default is VB expression text, compiled through the string constructor of
                // VisualBasicValue<T> for the same type.
                xamlVariable.Default = Activator
                    .CreateInstance(typeof(Microsoft.VisualBasic.Activities.VisualBasicValue<>).MakeGenericType(type), defaultValueExpression) as System.Activities.ActivityWithResult;
            }
            var variable = new FlowVariable(name, type, xamlVariable);

            // Adding the variable to document.Variables lets later GetVariable calls with this
            // name find it.
            document.Variables.Add(variable);
            return variable;
        }

        /// <summary>
        /// A Variable&lt;T&gt; cannot change its T, so a new one is built under the same name and
        /// swapped in. The old Default expression text is reused, retyped to the new T when needed.
        /// </summary>
        public static void SetType(FlowVariable variable, Type type)
        {
            variable.Type = type;
            var xamlVariable = Activator.CreateInstance(typeof(System.Activities.Variable<>).MakeGenericType(type)) as System.Activities.Variable;
            xamlVariable.Name = variable.Name;
            // If the old variable had no Default, the new one has none either.
            if (variable.XamlVariable.Default != null)
            {
                var oldDefault = variable.XamlVariable.Default;
                var textExpression = oldDefault as System.Activities.Expressions.ITextExpression;
                // A text expression of another result type is rebuilt from its text for the new
                // type. For example, an int default "0" becomes a VisualBasicValue<string> over
                // "0" after retyping to string.
                if (oldDefault.ResultType != type && textExpression != null)
                {
                    xamlVariable.Default = Activator
                        .CreateInstance(typeof(Microsoft.VisualBasic.Activities.VisualBasicValue<>).MakeGenericType(type), textExpression.ExpressionText) as System.Activities.ActivityWithResult;
                }
                else
                {
                    // Defaults that already have the new type, and defaults that are not text
                    // expressions, carry over as the same object.
                    xamlVariable.Default = oldDefault;
                }
            }

            // The FlowVariable object is kept and only its XamlVariable reference changes;
            // anything bound earlier to the old Variable still refers to that old object.
            variable.XamlVariable = xamlVariable;
        }
    }
}
