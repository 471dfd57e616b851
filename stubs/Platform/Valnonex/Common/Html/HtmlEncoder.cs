// Stand-in for the application platform: HTML encoding helpers.
using System.Net;

namespace Valnonex.Common.Html
{
    public static class HtmlEncoder
    {
        public static string HtmlDecode(this string text) => WebUtility.HtmlDecode(text);

        public static string HtmlEncode(this string text) => WebUtility.HtmlEncode(text);
    }
}
