using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor
{
    /// <summary>
    /// Finds placeholders in stored HTML and dynamic-table parts in the editor document. In HTML a
    /// placeholder is a span whose data-placeholder attribute holds "prefix;variable".
    /// </summary>
    public static class PlaceHolderReplaceManager
    {
        public const string PlaceholderAttribute = "data-placeholder";

        private static readonly Regex PlaceholderRegex = new Regex(PlaceholderAttribute + "=\"(?<prefix>[^;\"]*);(?<name>[^\"]+)\"", RegexOptions.IgnoreCase);

        /// <summary>
        /// The variable names of all placeholders in the HTML, in order of appearance and with
        /// repeats; none for null or empty HTML.
        /// </summary>
        public static List<string> GetPlaceHolderNamesFromHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
                return new List<string>();
            return PlaceholderRegex.Matches(html).Cast<Match>().Select(m => m.Groups["name"].Value).ToList();
        }

        /// <summary>
        /// The data-row container of a dynamic table, or null when the table has none.
        /// </summary>
        public static DynamicCellInlineUIContainer FindRadTableDynamicContainer(Table table)
        {
            return table?.EnumerateChildrenOfType<DynamicCellInlineUIContainer>().FirstOrDefault();
        }

        public static HorizontalAlignment ConvertRadTextAlignmentToHorAlignment(RadTextAlignment alignment)
        {
            switch (alignment)
            {
                case RadTextAlignment.Center:
                    return HorizontalAlignment.Center;
                case RadTextAlignment.Right:
                    return HorizontalAlignment.Right;
                case RadTextAlignment.Justify:
                    return HorizontalAlignment.Stretch;
                default:
                    return HorizontalAlignment.Left;
            }
        }
    }
}
