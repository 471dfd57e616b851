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
