// Stand-in for the application platform: the HTML sanitizing helper, done by the HtmlSanitizer library (Ganss.Xss).
namespace talnerex.SPS.Utility
{
    public static class HtmlSanitizer
    {
        /// <summary>The HTML with scripts, event handlers and other unsafe constructs removed (null stays null).</summary>
        public static string SanitizeHtml(string html) => html == null ? null : new Ganss.Xss.HtmlSanitizer().Sanitize(html);
    }
}
