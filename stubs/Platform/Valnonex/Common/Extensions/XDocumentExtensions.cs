// Stand-in for the application platform: cleaning of XML read from outside.
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Valnonex.Common.Extensions
{
    public static class XDocumentExtensions
    {
        /// <summary>Removes the characters XML 1.0 does not allow from every text and attribute value; returns the same document.</summary>
        public static XDocument Sanitize(this XDocument document)
        {
            foreach (XText text in document.DescendantNodes().OfType<XText>())
                text.Value = Clean(text.Value);
            foreach (XAttribute attribute in document.Descendants().SelectMany(e => e.Attributes()))
                attribute.Value = Clean(attribute.Value);
            return document;
        }

        private static string Clean(string value) => new string(value.Where(XmlConvert.IsXmlChar).ToArray());
    }
}
