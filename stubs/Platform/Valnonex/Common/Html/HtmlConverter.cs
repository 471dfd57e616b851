// Stand-in for the application platform.
using System.Net;
using System.Text.RegularExpressions;
namespace Valnonex.Common.Html
{
    /// <summary>Turns HTML into plain text: block ends become line breaks, tags are dropped, entities decoded.</summary>
    public static class HtmlConverter
    {
        private static readonly Regex BreakRegex = new Regex(@"<br\s*/?>|</p>|</div>|</tr>|</li>", RegexOptions.IgnoreCase);
        private static readonly Regex TagRegex = new Regex(@"<[^>]+>");

        private static readonly Regex HtmlTagRegex = new Regex(@"<\s*/?\s*[a-zA-Z][^>]*>");

        /// <summary>True when the text holds an HTML tag.</summary>
        public static bool IsHtml(string text) => !string.IsNullOrEmpty(text) && HtmlTagRegex.IsMatch(text);

        /// <summary>Encodes the text and keeps its line breaks as &lt;br /&gt;.</summary>
        public static string ConvertPlainTextToHtml(string text) =>
            text == null ? null : WebUtility.HtmlEncode(text).Replace("\r\n", "\n").Replace("\n", "<br />");

        public static string ConvertHtmlToPlainText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;
            string text = BreakRegex.Replace(html, "\n");
            text = TagRegex.Replace(text, string.Empty);
            return WebUtility.HtmlDecode(text).Trim();
        }
    }
}
