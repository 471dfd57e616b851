// Stand-in for the application platform (workflow activity runtime).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
namespace Valnonex.Workflows.Activities.Common.Data
{
    /// <summary>
    /// Turns an ObjectExpression into an ASQL condition: each @Name is replaced by the value given
    /// for it (strings quoted, dates in ISO form); without values the template is returned.
    /// </summary>
    public class AsqlExpressionBuilder
    {
        private static readonly Regex ParameterRegex = new Regex(@"@(?<name>[A-Za-z_][A-Za-z0-9_]*)");

        public AsqlExpressionBuilder(ObjectExpression expression)
        {
            Expression = expression;
        }

        public ObjectExpression Expression { get; }

        public string ErrorMessage { get; protected set; }

        /// <summary>The parameter names used in the template, each once, in order of appearance.</summary>
        public IEnumerable<string> ParseParameters()
        {
            var template = Expression?.ExpressionTemplate;
            if (string.IsNullOrEmpty(template))
                return Enumerable.Empty<string>();
            return ParameterRegex.Matches(template).Cast<Match>().Select(m => m.Groups["name"].Value).Distinct(StringComparer.CurrentCultureIgnoreCase).ToList();
        }

        public string GenerateExpression(IDictionary<string, object> parameterValues, IFormatProvider formatProvider, string nullValue)
        {
            var template = Expression?.ExpressionTemplate;
            if (string.IsNullOrEmpty(template) || parameterValues == null)
                return template;

            var provider = formatProvider ?? CultureInfo.InvariantCulture;
            return ParameterRegex.Replace(template, m =>
            {
                if (!parameterValues.TryGetValue(m.Groups["name"].Value, out object value))
                    return m.Value;
                switch (value)
                {
                    case null:
                        return nullValue ?? "NULL";
                    case string text:
                        return "'" + text.Replace("'", "''") + "'";
                    case DateTime date:
                        return "'" + date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "'";
                    case Guid id:
                        return "'" + id + "'";
                    case bool flag:
                        return flag ? "1" : "0";
                    case IFormattable formattable:
                        return formattable.ToString(null, provider);
                    default:
                        return value.ToString();
                }
            });
        }
    }
}
