using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Linq;

using Valnonex.DWP.Workflows.BizLogic.Extensions;

using Valnonex.Common.Extensions;

using Microsoft.VisualBasic.Activities;

using DateTime = System.DateTime;

using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.DWP.Workflows.BizLogic
{
    /// <summary>ArgumentUtils Class</summary>
    public static class ArgumentUtils
    {
        /// <summary>types of workflow arguments</summary>
        public static readonly IDictionary<ArgumentDirection, Type> ArgumentTypes =
            new Dictionary<ArgumentDirection, Type>
            {
                { ArgumentDirection.In, typeof (InArgument) },
                { ArgumentDirection.Out, typeof (OutArgument) },
                { ArgumentDirection.InOut, typeof (InOutArgument) }
            };

        public static readonly IDictionary<ArgumentDirection, Type> ArgumentGenericTypes =
            new Dictionary<ArgumentDirection, Type>
            {
                { ArgumentDirection.In, typeof (InArgument<>) },
                { ArgumentDirection.Out, typeof (OutArgument<>) },
                { ArgumentDirection.InOut, typeof (InOutArgument<>)}
            };

        /// <summary>
        /// Maps only the three non-generic argument classes to a direction. Any other T, including
        /// a closed generic such as InArgument&lt;int&gt;, throws NotSupportedException.
        /// </summary>
        private static ArgumentDirection GetDirection<T>() where T : Argument
        {
            if (typeof (T) == typeof (InArgument))
                return ArgumentDirection.In;
            if (typeof (T) == typeof (OutArgument))
                return ArgumentDirection.Out;
            if (typeof (T) == typeof (InOutArgument))
                return ArgumentDirection.InOut;
            throw new NotSupportedException();
        }

        /// <summary>Returns true, if the type is a generic argument</summary>
        /// <param name="type">The type.</param>
        /// <returns>true, if type is an actiity argument.</returns>
        public static bool IsGenericArgument(Type type)
        {
            // A null type gives false. IsGenericType is checked first because
            // GetGenericTypeDefinition throws on non-generic types.
            return (type?.IsGenericType ?? false) && ArgumentGenericTypes.Any(a => a.Value == type.GetGenericTypeDefinition());
        }

        /// <summary>Returns true, if the type is a known argument type</summary>
        /// <param name="type">The type.</param>
        /// <returns>true, if type is an actiity argument.</returns>
        public static bool IsArgument(Type type)
        {
            // Non-generic types must match exactly, so a subclass of InArgument is not recognised.
            return IsGenericArgument(type) || ArgumentTypes.Any(a => a.Value == type);
        }

        /// <summary>Creates an argument for the given type.</summary>
        /// <typeparam name="T">Argument type.</typeparam>
        /// <param name="type">The type.</param>
        /// <param name="value">The value.</param>
        /// <returns>A new argument created for the type.</returns>
        public static T CreateArgument<T>(Type type, object value = null) where T : Argument
        {
            Type valueType = value?.GetType();

            switch (value)
            {
                // For VB values and references the argument is rebuilt from the expression's
                // result type, its first generic argument, and the type parameter is ignored.
                case ITextExpression vb:
                    // Fix vb values
                    if (valueType.IsGenericTypeDefinition || valueType.IsGenericType)
                        if (valueType.GetGenericTypeDefinition() == typeof (VisualBasicValue<>) || valueType == typeof (VisualBasicValue<>))
                            return CreateArgument<T>(valueType.IsGenericTypeDefinition || valueType.IsGenericType
                                ? valueType.GenericTypeArguments[0]
                                : valueType).WrapWithVbValue(vb.ExpressionText);
                        else if (valueType.GetGenericTypeDefinition() == typeof (VisualBasicReference<>) || valueType == typeof (VisualBasicReference<>))
                            return CreateArgument<T>(valueType.IsGenericTypeDefinition || valueType.IsGenericType
                                ? valueType.GenericTypeArguments[0]
                                : valueType).WrapWithVbReference(vb.ExpressionText);
                    // Other text expressions continue to the general path below.
                    break;
                // The argument type comes from the step's runtime type, not from the type
                // parameter.
                case VisualizationStep vStep: // Fixes VisualizationSteps
                    T vStepArg = CreateArgument<T>(valueType);
                    vStepArg.Expression = new Literal<VisualizationStep>(vStep);
                    return vStepArg;
            }

            // Throws for any T other than InArgument, OutArgument or InOutArgument.
            T arg = (T) Argument.Create(type, GetDirection<T>());

            // Special handling of int, double, float, DateTime, bool types
            if (value != null && (type == typeof (int) || type == typeof (double) || type == typeof (float) || type == typeof (DateTime) || type == typeof(bool) ))
            {
                Func<object, Type, object> createVb = arg.Direction == ArgumentDirection.In ? (Func<object, Type, object>) CreateVbValue : CreateVbReference;
                // Directly set the expression, instead of using CreateArgument
                arg.Expression = value is string v
                    ? createVb(v, type) as ActivityWithResult
                    : createVb($"{type.Name}.Parse({value?.ToString().WrapWithBraces()})", type) as ActivityWithResult; // type handling
                // With a non-null value these five types return here with a VB expression. A string value is
                // taken as expression text, and anything else becomes a parse call: type double
                // yields text starting "Double.Parse(".
                return arg;
            }

            // Fallback to the default logic (required for objects)
            switch (value) // null values get thrown away
            {
                // Any other expression activity is used as is.
                case ActivityWithResult vb:
                    arg.Expression = vb;
                    return arg;
                // Expression stays unset, so the argument carries no value.
                case null:
                    return arg; // value null, thrown away
                default:
                    // The literal is typed by the value's runtime type, not by the type parameter,
                    // so a string value gives Literal<string>.
                    Type argType = typeof (Literal<>).MakeGenericType(new[] {valueType});
                    arg.Expression = (ActivityWithResult) Activator.CreateInstance(argType, value);
                    return arg;
            }
        }

        /// <summary>creates a new InArgument</summary>
        /// <param name="type">Type of the argument.</param>
        /// <param name="value">Value of the argument.</param>
        /// <returns>
        ///   <br/>
        /// </returns>
        public static InArgument CreateInArgument(Type type, object value = null)
        {
            return CreateArgument<InArgument>(type, value);
        }

        /// <summary>Generates a unique name</summary>
        /// <returns>random unique name</returns>
        public static string GenerateName()
        {
            // The prefix plus a GUID in its default hyphenated form gives 39 characters in total.
            return $"Arg{Guid.NewGuid()}";
        }

        /// <summary>creates a new OutArgument</summary>
        /// <param name="type">Type of the argument.</param>
        /// <param name="value">Value of the argument.</param>
        /// <returns>
        ///   <br/>
        /// </returns>
        public static OutArgument CreateOutArgument(Type type, object value = null)
        {
            return CreateArgument<OutArgument>(type, value);
        }

        /// <summary>
        ///   Creates a new wrapper of type <c>VisualBasicValue</c> needed for complex expressions.
        /// </summary>
        /// <returns>A new wrapper of type <c>VisualBasicValue</c>.</returns>
        public static object CreateVbValue(object value, Type type = null)
        {
            // VisualBasicValue<T> is built from expression text, so value should be a string. With
            // both value and type null this throws.
            Type vbType = typeof (VisualBasicValue<>)
               .MakeGenericType(type ?? value.GetType());
            return Activator.CreateInstance(vbType, value);
        }
        /// <summary>
        ///   Creates a new wrapper of type <c>VisualBasicReference</c>.
        /// </summary>
        /// <returns>A new wrapper of type <c>VisualBasicReference</c>.</returns>
        public static object CreateVbReference(object value, Type type = null)
        {
            // Same rules as CreateVbValue: value is the expression text, and type falls back to
            // its runtime type.
            Type vbType = typeof (VisualBasicReference<>)
               .MakeGenericType(type ?? value.GetType());
            return Activator.CreateInstance(vbType, value);
        }
    }
}
