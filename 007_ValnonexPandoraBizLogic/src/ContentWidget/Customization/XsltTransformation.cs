/*
 * Builds an XML tree from a layout, filtering children by widget support, visual kind and licence,
 * then runs the tree through one XSLT stylesheet compiled from the descriptors on first use.
 * Visual rendering starts at the layout root and non-visual rendering at each non-visual top-level
 * item. Both share the cached transform.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ControlDescriptors;
using Valnonex.Pandora.Contracts.Licensing;

namespace Valnonex.Pandora.BizLogic.ContentWidget.Customization
{
    /// <summary>
    /// Renders a widget layout to HTML with the controls' XSLT: the layout tree becomes
    /// &lt;item control="..." name="..." id="..." type="..."&gt;&lt;property name="..."&gt;value&lt;/property&gt;&lt;items&gt;...&lt;/items&gt;&lt;/item&gt;,
    /// and each control descriptor's BodyXslt is the body of the template matching its items (it renders the
    /// children with &lt;xsl:apply-templates select="items/item"/&gt;). Controls without a body render as a div around
    /// their children. Controls the widget type does not support, and (when licences are checked) unlicensed
    /// items, are left out.
    /// </summary>
    public class XsltTransformation
    {
        private const string XslNamespace = "http://www.w3.org/1999/XSL/Transform";

        private readonly Dictionary<string, ControlDescriptor> _descriptors;
        private readonly ILicenseCheck _licenseCheck;
        private readonly IUserStorageService _userStorageService;
        /// <summary>
        /// Compiled once by GetTransform and kept; _descriptors does not change after construction,
        /// so the cached transform stays valid.
        /// </summary>
        private XslCompiledTransform _transform;

        public XsltTransformation(ControlDescriptors descriptors, ILicenseCheck licenseCheck, IUserStorageService userStorageService)
        {
            // Full is used when present, else Base. Unnamed descriptors are dropped and names
            // compare case-insensitively, so of Grid and grid the later one wins.
            _descriptors = (descriptors?.Full ?? descriptors?.Base ?? new ControlDescriptor[0])
                .Where(d => !string.IsNullOrEmpty(d.Name))
                .GroupBy(d => d.Name, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.Last(), StringComparer.OrdinalIgnoreCase);
            _licenseCheck = licenseCheck;
            _userStorageService = userStorageService;
        }

        /// <summary>The HTML of the visual controls of a layout.</summary>
        public string TransformLayout(LayoutItem layout, ContentWidgetType widgetType, bool checkLicense)
        {
            if (layout == null) return string.Empty;
            // The widget type is matched to SupportedWidgetType by name. An unmatched name gives
            // All, and HasFlag(All) then passes only descriptors whose flags hold every flag of
            // All.
            SupportedWidgetType supported = Enum.TryParse(widgetType.ToString(), out SupportedWidgetType s) ? s : SupportedWidgetType.All;
            // Items without a descriptor count as supported and visual. The predicate is applied
            // to children only, so the layout root always renders, and an item left out takes its
            // whole subtree with it.
            XElement root = ToXml(layout, item => (GetDescriptor(item)?.SupportedWidgetTypes ?? SupportedWidgetType.All).HasFlag(supported)
                                                   && GetDescriptor(item)?.NonVisual != true, checkLicense);
            return Transform(root);
        }

        /// <summary>The HTML of the non-visual controls of a layout (its top-level items).</summary>
        public string TransformNonVisualLayout(LayoutItem layout)
        {
            if (layout?.Items == null) return string.Empty;
            var html = new StringBuilder();
            // Only top-level items are looked at. Each non-visual one renders with all its
            // descendants and without licence checks, and the HTML pieces are concatenated.
            foreach (LayoutItem item in layout.Items.Where(i => GetDescriptor(i)?.NonVisual == true))
                html.Append(Transform(ToXml(item, _ => true, false)));
            return html.ToString();
        }

        /// <summary>
        /// A null or unknown ControlName gives null, which counts as a visual control and, in
        /// TransformLayout, as one supported by every widget type.
        /// </summary>
        private ControlDescriptor GetDescriptor(LayoutItem item) =>
            item.ControlName != null && _descriptors.TryGetValue(item.ControlName, out ControlDescriptor descriptor) ? descriptor : null;

        private XElement ToXml(LayoutItem item, Func<LayoutItem, bool> include, bool checkLicense)
        {
            // Null and unnamed properties are skipped; a property value is written as its
            // Convert.ToString text, and a null value as empty text.
            var element = new XElement("item",
                new XAttribute("control", item.ControlName ?? string.Empty),
                new XAttribute("name", item.Name ?? string.Empty),
                new XAttribute("id", item.Id),
                new XAttribute("type", item.Type),
                (item.Properties ?? new LayoutItemProperty[0]).Where(p => p?.Name != null)
                    .Select(p => new XElement("property", new XAttribute("name", p.Name), Convert.ToString(p.Value) ?? string.Empty)));

            IEnumerable<LayoutItem> children = item.Items ?? new LayoutItem[0];
            // Licence filtering runs before the include predicate at every level below the root;
            // the root item itself is never filtered.
            if (checkLicense && _licenseCheck != null) children = _licenseCheck.FilterLicensedItems(children);
            element.Add(new XElement("items", children.Where(include).Select(child => ToXml(child, include, checkLicense))));
            return element;
        }

        private string Transform(XElement root)
        {
            var output = new StringBuilder();
            // Fragment conformance lets the output hold several top-level elements, as a control's
            // body template may produce.
            using (var writer = XmlWriter.Create(output, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
            using (XmlReader reader = root.CreateReader())
                GetTransform().Transform(reader, writer);
            return output.ToString();
        }

        private XslCompiledTransform GetTransform()
        {
            if (_transform != null) return _transform;

            var stylesheet = new StringBuilder();
            stylesheet.Append($"<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"{XslNamespace}\"><xsl:output method=\"html\" omit-xml-declaration=\"yes\"/>");
            // The fallback template matches any item. The descriptor templates below carry a
            // predicate, which gives them a higher default priority in XSLT 1.0, so they win for
            // their controls.
            stylesheet.Append("<xsl:template match=\"item\"><div data-control=\"{@control}\" data-name=\"{@name}\"><xsl:apply-templates select=\"items/item\"/></div></xsl:template>");
            foreach (ControlDescriptor descriptor in _descriptors.Values.Where(d => !string.IsNullOrWhiteSpace(d.BodyXslt)))
                stylesheet.Append($"<xsl:template match=\"item[@control='{SecurityElementEscape(descriptor.Name)}']\">{descriptor.BodyXslt}</xsl:template>");
            stylesheet.Append("</xsl:stylesheet>");

            var transform = new XslCompiledTransform();
            using (var reader = XmlReader.Create(new StringReader(stylesheet.ToString())))
                transform.Load(reader);
            return _transform = transform;
        }

        private static string SecurityElementEscape(string value) => System.Security.SecurityElement.Escape(value).Replace("'", "&apos;");
    }
}
