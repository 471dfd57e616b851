using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Valnonex.Workflows.Activities.Design.Converters
{
    /// <summary>
    /// Shared base of the one-way display converters: an argument shows its literal value or,
    /// for an expression, the expression text; lists are joined with ", ".
    /// </summary>
    public abstract class DisplayConverterBase : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Display(Unwrap(value)) ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        protected abstract string Display(object value);

        protected string Join(IEnumerable values)
        {
            return string.Join(", ", values.Cast<object>().Select(Display).Where(text => !string.IsNullOrEmpty(text)));
        }

        /// <summary>
        /// The literal inside an argument, or the expression's text; other values as they are.
        /// </summary>
        protected static object Unwrap(object value)
        {
            if (value is Argument argument)
            {
                var expression = argument.Expression;
                if (expression == null)
                    return null;
                var literalValue = expression.GetType().IsGenericType && expression.GetType().GetGenericTypeDefinition() == typeof(Literal<>)
                    ? expression.GetType().GetProperty("Value").GetValue(expression)
                    : null;
                return literalValue ?? expression.ToString();
            }
            return value;
        }
    }
}
