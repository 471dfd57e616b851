// Stand-in for the Telerik UI for WPF library.
using System;
using System.Linq;
using System.Windows.Controls;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.RichTextBoxCommands;
namespace Telerik.Windows.Controls
{
    public class RadRichTextBox : Control
    {
        private RadDocument _document = new RadDocument();

        public RadDocument Document
        {
            get => _document;
            set
            {
                _document = value ?? new RadDocument();
                DocumentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public RichTextBoxCommands Commands { get; } = new RichTextBoxCommands();

        public event EventHandler DocumentChanged;
        public event EventHandler DocumentContentChanged;
        public event EventHandler<CommandExecutingEventArgs> CommandExecuting;

        /// <summary>
        /// Telerik inserts at the caret; this stub appends to the last paragraph, creating one if
        /// none exists.
        /// </summary>
        public void InsertInline(Inline inline)
        {
            Paragraph paragraph = Document.EnumerateChildrenOfType<Paragraph>().LastOrDefault();
            if (paragraph == null)
            {
                Section section = new Section();
                paragraph = new Paragraph();
                section.Blocks.Add(paragraph);
                Document.Sections.Add(section);
            }
            paragraph.Inlines.Add(inline);
            Document.CaretPosition.CurrentInline = inline;
            DocumentContentChanged?.Invoke(this, EventArgs.Empty);
        }

        public void InsertTable(Table table)
        {
            Section section = Document.Sections.LastOrDefault();
            if (section == null)
            {
                section = new Section();
                Document.Sections.Add(section);
            }
            section.Blocks.Add(table);
            DocumentContentChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Ignores deletePrevious and removes the caret's whole inline, where Telerik deletes the
        /// selection or one character.
        /// </summary>
        public void Delete(bool deletePrevious)
        {
            Inline current = Document.CaretPosition.CurrentInline;
            if (current?.Parent != null)
            {
                current.Parent.Children.Remove(current);
                Document.CaretPosition.CurrentInline = null;
                DocumentContentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void UpdateEditorLayout()
        {
            InvalidateVisual();
        }
    }
}
