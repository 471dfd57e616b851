// Stand-in for the application platform: the HTML sanitizing extension (the platform's sanitizer, see talnerex.SPS.Utility.HtmlSanitizer).
namespace Valnonex.Common.Html.Helpers
{
    public static class HtmlSanitizer
    {
        public static string SanitizeHtml(this string html) => talnerex.SPS.Utility.HtmlSanitizer.SanitizeHtml(html);
    }
}
