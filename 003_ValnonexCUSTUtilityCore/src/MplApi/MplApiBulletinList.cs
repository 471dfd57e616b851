namespace Valnonex.CUSTUtility.Core.MplApi
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Text;
    using System.Web;
    using System.Xml;

    [Serializable]
    public class MplApiBulletinList : List<MplApiBulletin>
    {
        public string FontName { get; set; } = "Trebuchet MS";

        public float FontSize { get; set; } = 10.5f;

        public Color Background { get; set; } = Color.White;

        public Color Foreground { get; set; } = Color.FromArgb(68, 85, 102);

        public Color Highlighted { get; set; } = Color.FromArgb(1, 1, 1);

        public Color BorderColor { get; set; } = Color.FromArgb(221, 221, 221);

        public Dictionary<MplApiBulletin.MessageKind, Color> KindColors
        {
            get => new Dictionary<MplApiBulletin.MessageKind, Color>()
            {
                { MplApiBulletin.MessageKind.SchemaViewer,    Color.FromArgb( 252, 133, 41) },// SV
                { MplApiBulletin.MessageKind.ServiceStore,    Color.FromArgb( 232, 65, 94) },//  Enterprise Service Management
                { MplApiBulletin.MessageKind.Empirum,         Color.FromArgb( 154, 128, 205) },//UEM
                { MplApiBulletin.MessageKind.Marketplace,     Color.FromArgb( 102, 153, 204) },
                { MplApiBulletin.MessageKind.MyWorkspace,     Color.FromArgb( 250, 188, 64) },
                { MplApiBulletin.MessageKind.EndpointSecurity,  Color.FromArgb( 87, 171, 39) },//Endpoint Security
                { MplApiBulletin.MessageKind.Compliance,      Color.FromArgb( 51, 102, 204) },
                { MplApiBulletin.MessageKind.Silverback,      Color.FromArgb( 153, 153, 153) } 
            };
        }

        public MplApiBulletin Add(MplApiBulletin.MessageKind kind, bool textIsHtml, string text, bool highlighted = false, int fixedHeight = 0)
        {
            var item = new MplApiBulletin(kind, textIsHtml, text, highlighted, fixedHeight);
            base.Add(item);
            return item;
        }

        public string WriteToHtml(Bitmap warningImage = null)
        {
            var sb = new StringBuilder();

            using (var xw = CommonUtils.XmlWriterWithEncoding(sb, new XmlWriterSettings() { Indent = true, OmitXmlDeclaration = true }))
            {
                var style = new List<string>
                {
                    $"html, body {{ font: {FontSize.ToString(System.Globalization.CultureInfo.InvariantCulture)}pt '{FontName}', Arial; }}",
                    $"body {{ background: {Background.ToCss()}; background-attachment: fixed; padding: 0; margin: 0; }}",
                    $"div.remark {{ color: {Foreground.ToCss()}; border: 1px solid {BorderColor.ToCss()}; margin-bottom: 5px; padding: 5px 5px 15px 10px; background: #F7F7F7; }}",
                    $"img.warning {{ float: left; margin: 2px 8px 5px 0; {(warningImage == null ? "" : "content: var(--warn1);")} }}",
                    $"a {{ color: #CC6622; text-decoration: none; }}",
                    $"a.btn {{ color: #000000; text-decoration: none; border:1px solid #EECC99; background:#FFEEDD; padding-left:6px; padding-right:6px; }}",
                    $"*.subject {{ color: #000000; font-weight: 400; }}",
                    $"*.highlighted {{ color: {Highlighted.ToCss()}; }}",
                    $"*.date {{ color: {Foreground.Pastel(0.6).ToCss()}; float: right; }}",
                };
                foreach (var kc in KindColors)
                    style.Add($"*.kc{kc.Key.ToString()} {{ border-left: 5px solid { kc.Value.ToCss() } !important; }}");
                if (warningImage != null)
                    style.Insert(0, ":root { --warn1: url('" + warningImage.GetImgSrc(WebImageFormat.Png, 96) + "'); }");

                CommonUtils.WriteHtmlDocAndHead(xw, "SchemaViewer", style.ToArray());
                {
                    xw.WriteStartElement("body");
                    {
                        foreach (var remark in this)
                        {
                            var published = remark.Published == null ? "" : "<span class=\"date\" title=\"Info about " + remark.Kind.ToString(EnumStringChoice.Description) + "\">" + remark.Published.Value.ToString("dd MMM yyyy") + "</span>";

                            var prefix = string.IsNullOrWhiteSpace(remark.Subject) ? "" : "<span class=\"subject\">" + HttpUtility.HtmlEncode(remark.Subject) + "</span> : ";

                            xw.WriteRaw("<div class=\"remark" + (remark.Highlighted ? " highlighted" : "") + " kc" + remark.Kind.ToString() + "\">"
                                + published + prefix
                                + (remark.TextisHtml ? remark.Text : Extensions.AdjustLineBreaks(HttpUtility.HtmlEncode(remark.Text), "<br/>"))
                                + "</div>" + Environment.NewLine);
                        }
                    }

                    xw.WriteEndElement();
                }
                xw.WriteEndElement();
                xw.Flush();
            }

            return sb.ToString();
        }
    }
}
