using System.Collections;
using System.Linq;

namespace Valnonex.Workflows.Activities.Design.Converters
{
    /// <summary>Shows a parameter dictionary as its names, e.g. "Name, Count".</summary>
    public class ParametersToStringConverter : DisplayConverterBase
    {
        protected override string Display(object value)
        {
            if (value is IDictionary dictionary)
                return string.Join(", ", dictionary.Keys.Cast<object>());
            return value?.ToString();
        }
    }

    /// <summary>Shows an argument dictionary as "Key = value" pairs.</summary>
    public class ArgumentDictionaryConverter : DisplayConverterBase
    {
        protected override string Display(object value)
        {
            if (value is IDictionary dictionary)
                return string.Join(", ", dictionary.Keys.Cast<object>().Select(key => string.Format("{0} = {1}", key, Unwrap(dictionary[key]))));
            return value?.ToString();
        }
    }
}
