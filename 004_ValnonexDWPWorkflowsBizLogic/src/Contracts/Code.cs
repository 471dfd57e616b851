/*
 * Declares the contracts for writing expression text. A syntax service converts, stringifies and
 * null-tests VB expressions, and a parser turns condition placeholders and condition groups into
 * boolean VB expressions. An enum names the languages an expression can be written in.
 */
using System;

namespace Valnonex.DWP.Workflows.Contracts.Code
{
    /// <summary>Builds VB expression text for the generated workflow.</summary>
    public interface ISyntaxService
    {
        string ChangeType(string expression, Type targetType, bool isDynamicValue);
        /// <summary>
        /// sourceType defaults to null, so callers may leave it out.
        /// </summary>
        string ToString(string expression, Type sourceType = null);
        string GetIsSetExpression(string a, Type targetType);
        string GetIsNotSetExpression(string a, Type targetType);
        string NullValue { get; }
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Parsing
{
    using Microsoft.VisualBasic.Activities;
    using Valnonex.DWP.Workflows.Contracts.Transformation.Placeholders;
    using Valnonex.DWP.Workflows.Contracts.Transformation.ValueTypes.Conditional;
    using Valnonex.DWP.Workflows.Contracts.Xaml.Transformation;

    /// <summary>Turns a condition value into a VB boolean expression.</summary>
    public interface IVbConditionExpressionParser
    {
        /// <summary>
        /// Returns a typed VisualBasicValue&lt;bool&gt;, while BuildGroup returns plain text only.
        /// </summary>
        VisualBasicValue<bool> Build(ValuePlaceholder valuePlaceholder, TransformationContext context);
        string BuildGroup(ConditionGroup group, TransformationContext context);
    }
}

namespace Valnonex.DWP.Workflows.Contracts.Code
{
    /// <summary>The language an expression is written in.</summary>
    public enum Syntax
    {
        /// <summary>
        /// The members have explicit numbers, so reordering them keeps each value.
        /// </summary>
        VB = 0,
        SQL = 1,
        MxScript = 2,
        Json = 3
    }
}
