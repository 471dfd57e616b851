using System.Text.RegularExpressions;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.Converters
{
    /// <summary>
    /// Shows a text value on one line: HTML tags are dropped and runs of line breaks and spaces
    /// become one space, so "a&lt;br/&gt;\n b" shows as "a b".
    /// </summary>
    public class AttributeValueToDisplaySingleLineStringConverter : DisplayConverterBase
    {
        private static readonly Regex TagRegex = new Regex(@"<[^>]+>");
        private static readonly Regex SpaceRegex = new Regex(@"\s+");

        protected override string Display(object value)
        {
            string text = value is ResourceDescriptor descriptor
                ? descriptor.PlainText ?? descriptor.Value
                : value is ResourceDescriptorObjectReference reference
                    ? reference.ResourceDescriptor?.PlainText ?? reference.ResourceDescriptor?.Value
                    : value?.ToString();
            if (string.IsNullOrEmpty(text))
                return text;
            return SpaceRegex.Replace(TagRegex.Replace(text, " "), " ").Trim();
        }
    }
}
