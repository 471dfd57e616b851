// Stand-in for the Telerik UI for WPF library.
using System.Linq;
using Telerik.Windows.Documents.Model;
namespace Telerik.Windows.Documents.FormatProviders
{
    public abstract class DocumentFormatProviderBase
    {
        /// <summary>
        /// Wraps the raw input in one span; Telerik's providers parse the format.
        /// </summary>
        public virtual RadDocument Import(string input)
        {
            RadDocument document = new RadDocument();
            Section section = new Section();
            Paragraph paragraph = new Paragraph();
            paragraph.Inlines.Add(new Span(input ?? string.Empty));
            section.Blocks.Add(paragraph);
            document.Sections.Add(section);
            return document;
        }

        public virtual string Export(RadDocument document)
        {
            return string.Join("", document.EnumerateChildrenOfType<Span>().Select(s => s.Text));
        }
    }
}
