/*
 * Turns the editor document into stored HTML and back, and offers string passes over stored HTML.
 * Going out, AppendBlock and AppendInline walk paragraphs and tables recursively, encoding text
 * and writing placeholder labels as data-placeholder spans. Coming in, the HTML is split into p
 * contents, placeholder spans are cut out in order and rebuilt as labels, and the text around them
 * is stripped of tags and decoded. The other public methods work on HTML strings alone: removing
 * script and style content, baring p tags, and inlining class CSS.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Documents.Model;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor
{
    /// <summary>
    /// Converts between the editor document and the stored HTML. Paragraphs become p elements,
    /// text spans are HTML-encoded, and placeholder labels become spans carrying their
    /// "prefix;variable" value in the data-placeholder attribute, so they can be found and
    /// rebuilt later.
    /// </summary>
    public static class RichEditorTranslator
    {
        /// <summary>
        /// The lazy content match stops at the first closing tag, so
        /// "&lt;p&gt;a&lt;/p&gt;&lt;p&gt;b&lt;/p&gt;" gives two contents, "a" and "b".
        /// </summary>
        private static readonly Regex ParagraphRegex = new Regex(@"<p[^>]*>(?<content>.*?)</p>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        /// <summary>
        /// Captures the attribute value and the span's inner text, and the text ends at the first
        /// "&lt;/span&gt;".
        /// </summary>
        private static readonly Regex PlaceholderSpanRegex = new Regex("<span[^>]*" + PlaceHolderReplaceManager.PlaceholderAttribute + "=\"(?<value>[^\"]*)\"[^>]*>(?<text>.*?)</span>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex TagRegex = new Regex(@"<[^>]+>", RegexOptions.Singleline);
        private static readonly Regex UnsafeBlockRegex = new Regex(@"<(script|style)[^>]*>.*?</\1>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        /// <summary>
        /// The match takes in the leading whitespace and a double-quoted, single-quoted or bare
        /// value, so ' onclick="x()"' is removed whole.
        /// </summary>
        private static readonly Regex UnsafeAttributeRegex = new Regex(@"\s(on\w+|class)\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", RegexOptions.IgnoreCase);
        private static readonly Regex StyleBlockRegex = new Regex(@"<style[^>]*>(?<css>.*?)</style>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        /// <summary>
        /// For ".note { color:red; }" the class is "note" and the declarations are " color:red; ".
        /// </summary>
        private static readonly Regex CssRuleRegex = new Regex(@"\.(?<class>[\w-]+)\s*\{(?<declarations>[^}]*)\}", RegexOptions.Singleline);
        /// <summary>
        /// The opening tag must be followed by whitespace, so only p tags with attributes match and
        /// a bare "&lt;p&gt;" is left as it is.
        /// </summary>
        private static readonly Regex ParagraphStyleRegex = new Regex(@"<p\s[^>]*>", RegexOptions.IgnoreCase);

        public static string TranslateRadDocumentToRadHtml(RadDocument document)
        {
            var html = new StringBuilder();
            // Blocks inside table cells are skipped here because AppendBlock writes them through
            // their table's rows. Without this filter they would be written twice.
            foreach (var block in document.EnumerateChildrenOfType<Block>().Where(b => !(b.Parent is TableCell)))
                AppendBlock(html, block);
            return html.ToString();
        }

        public static RadDocument TranslateHtmlToRadDocument(string html)
        {
            var document = new RadDocument();
            var section = new Section();
            document.Sections.Add(section);

            var paragraphs = ParagraphRegex.Matches(html ?? string.Empty).Cast<Match>().Select(m => m.Groups["content"].Value).ToList();
            // HTML that has text but no p elements becomes one paragraph. Null or empty HTML gives
            // a document with one section and no paragraphs.
            if (paragraphs.Count == 0 && !string.IsNullOrEmpty(html))
                paragraphs.Add(html);

            foreach (var content in paragraphs)
            {
                var paragraph = new Paragraph();
                int position = 0;
                // For "a<span data-placeholder="p;x">X</span>b" the result is a span "a", a label
                // "X" tagged "p;x", and a span "b". The position moves past each match, so the
                // text after the last match is added at 926.
                foreach (Match placeholder in PlaceholderSpanRegex.Matches(content))
                {
                    AddText(paragraph, content.Substring(position, placeholder.Index - position));
                    // Both parts are decoded because AppendInline HTML-encoded them when writing.
                    paragraph.Inlines.Add(CreatePlaceholder(WebUtility.HtmlDecode(placeholder.Groups["text"].Value), WebUtility.HtmlDecode(placeholder.Groups["value"].Value)));
                    position = placeholder.Index + placeholder.Length;
                }
                AddText(paragraph, content.Substring(position));
                section.Blocks.Add(paragraph);
            }

            return document;
        }

        /// <summary>
        /// Drops script and style blocks, event handler and class attributes.
        /// </summary>
        public static string TranslateToSafeHtml(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;
            // Script and style blocks are removed first, and then event-handler and class
            // attributes are removed from the tags that remain.
            return UnsafeAttributeRegex.Replace(UnsafeBlockRegex.Replace(html, string.Empty), string.Empty);
        }

        /// <summary>
        /// The editor writes paragraphs with line-height styles; the plain-text conversion wants
        /// bare p elements.
        /// </summary>
        public static string TranslateRadHtmlToHtmlForPlainText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;
            return ParagraphStyleRegex.Replace(html, "<p>");
        }

        /// <summary>
        /// Moves the declarations of class rules in style blocks into the style attribute of the
        /// elements using those classes, then removes the style blocks, so mail clients that ignore
        /// style blocks still show the formatting.
        /// </summary>
        public static string MoveCssInlineWithoutStyles(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            // Rules for the same class, from any style block, are merged after their trailing
            // semicolons are trimmed. For example, ".a{color:red;}" and ".a{margin:0}" become
            // "color:red;margin:0".
            var rules = StyleBlockRegex.Matches(html).Cast<Match>()
                .SelectMany(m => CssRuleRegex.Matches(m.Groups["css"].Value).Cast<Match>())
                .GroupBy(r => r.Groups["class"].Value)
                .ToDictionary(g => g.Key, g => string.Join(";", g.Select(r => r.Groups["declarations"].Value.Trim().TrimEnd(';'))));

            var result = StyleBlockRegex.Replace(html, string.Empty);
            foreach (var rule in rules)
            {
                // Only an attribute written exactly as class="name" is replaced, and it becomes a
                // style attribute that carries the merged declarations.
                result = Regex.Replace(result, "class=\"" + Regex.Escape(rule.Key) + "\"", "style=\"" + rule.Value + "\"");
            }
            return result;
        }

        /// <summary>
        /// Table cells are written by calling this method on their blocks, so tables inside cells
        /// nest in the same way. Block types other than paragraphs and tables write nothing.
        /// </summary>
        private static void AppendBlock(StringBuilder html, Block block)
        {
            if (block is Paragraph paragraph)
            {
                html.Append("<p>");
                foreach (var inline in paragraph.Inlines)
                    AppendInline(html, inline);
                html.Append("</p>");
            }
            else if (block is Table table)
            {
                html.Append("<table>");
                foreach (var row in table.Rows)
                {
                    html.Append("<tr>");
                    foreach (var cell in row.Cells)
                    {
                        html.Append("<td>");
                        foreach (var cellBlock in cell.Blocks)
                            AppendBlock(html, cellBlock);
                        html.Append("</td>");
                    }
                    html.Append("</tr>");
                }
                html.Append("</table>");
            }
        }

        private static void AppendInline(StringBuilder html, Inline inline)
        {
            if (inline is Span span)
            {
                // Encoding means text such as "<b>" is stored as "&lt;b&gt;", so TagRegex does not
                // strip it when the HTML is read back.
                html.Append(WebUtility.HtmlEncode(span.Text ?? string.Empty));
            }
            else if (inline is CopyableInlineUIContainer container &&
                     container.UiElement is System.Windows.Controls.Border border && border.Child is TextBlock textBlock)
            {
                html.AppendFormat("<span {0}=\"{1}\">{2}</span>",
                                  PlaceHolderReplaceManager.PlaceholderAttribute,
                                  WebUtility.HtmlEncode(Convert.ToString(textBlock.Tag)),
                                  WebUtility.HtmlEncode(textBlock.Text ?? string.Empty));
            }
        }

        private static void AddText(Paragraph paragraph, string htmlText)
        {
            // Tags are stripped before decoding, so encoded markup comes back as visible text and
            // is not removed.
            var text = WebUtility.HtmlDecode(TagRegex.Replace(htmlText, string.Empty));
            if (text.Length > 0)
                paragraph.Inlines.Add(new Span(text));
        }

        private static CopyableInlineUIContainer CreatePlaceholder(string displayValue, string value)
        {
            var textBlock = new TextBlock { Text = displayValue, Tag = value };
            var border = new System.Windows.Controls.Border
            {
                BorderThickness = new Thickness(1),
                BorderBrush = Brushes.Gray,
                Padding = new Thickness(2),
                Child = textBlock
            };
            // The label is measured without limits to find its natural size, and the container
            // then gets that size with one extra unit of width.
            border.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            var size = new Size(border.DesiredSize.Width + 1, border.DesiredSize.Height);
            return new CopyableInlineUIContainer(border, size);
        }
    }
}
