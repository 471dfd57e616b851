/*
 * Produces Visual Basic expression text for type conversion, string rendering and set or unset
 * checks, choosing each form by matching the .NET type's short Name.
 */
using Valnonex.DWP.Workflows.BizLogic.Extensions;
using Valnonex.DWP.Workflows.Contracts.Code;
using System;

namespace Valnonex.DWP.Workflows.BizLogic.Code
{
    public class SyntaxService : ISyntaxService
    {
        public string ChangeType(string expression, Type targetType, bool isDynamicValue)
        {
            // Static values are quoted so the conversion functions receive a literal.
            string expressionValue = isDynamicValue ? expression : expression.WrapWithQuotes();
            // Example: Guid gives "New Guid(...)". An unlisted type returns the original
            // expression with no quotes or conversion.
            return targetType.Name switch
            {
                nameof(String) => expressionValue,
                nameof(Int32) => $"CInt({expressionValue})",
                nameof(Int64) => $"CLng({expressionValue})",
                nameof(Int16) => $"CShort({expressionValue})",
                nameof(Double) => $"CDbl({expressionValue})",
                nameof(Decimal) => $"CDec({expressionValue})",
                nameof(Boolean) => $"CBool({expressionValue})",
                nameof(DateTime) => $"CDate({expressionValue})",
                nameof(Guid) => $"New Guid({expressionValue})",
                _ => expression,
            };
        }

        public string ToString(string expression, Type sourceType = null)
        {
            // A null sourceType falls to the CType form; DateTime is rendered with the invariant
            // culture so the text does not depend on the machine's locale.
            return (sourceType?.Name) switch
            {
                nameof(DateTime) => $"({expression}).ToString(System.Globalization.CultureInfo.InvariantCulture)",
                nameof(Guid) => $"({expression}).ToString()",
                _ => $"CType(({expression}), String)",
            };
        }

        public string GetIsSetExpression(string a, Type targetType)
        {
            // Strings count as set when not null or empty, Guids when not Guid.Empty, and every
            // other type when not Nothing.
            return targetType.Name switch
            {
                nameof(String) => $"String.IsNullOrEmpty(" + a + ") <> True",
                nameof(Guid) => a + " <> Guid.Empty",
                _ => a + " IsNot Nothing",
            };
        }

        public string GetIsNotSetExpression(string a, Type targetType)
        {
            // Uses the same three cases as GetIsSetExpression, with each test negated.
            return targetType.Name switch
            {
                nameof(String) => $"String.IsNullOrEmpty(" + a + ")",
                nameof(Guid) => a + " = Guid.Empty",
                _ => a + " Is Nothing",
            };
        }

        public string NullValue { get; } = "Nothing";
    }
}
