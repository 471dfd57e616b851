// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.RichTextBoxCommands
{
    /// <summary>
    /// These commands belong to no editor, unlike Telerik, where each acts on its RadRichTextBox.
    /// </summary>
    public class RichTextBoxCommands
    {
        public ChangeFontFamilyCommand ChangeFontFamilyCommand { get; } = new ChangeFontFamilyCommand();
        public ChangeFontForeColorCommand ChangeFontForeColorCommand { get; } = new ChangeFontForeColorCommand();
        public ChangeFontHighlightColorCommand ChangeFontHighlightColorCommand { get; } = new ChangeFontHighlightColorCommand();
        public ChangeFontSizeCommand ChangeFontSizeCommand { get; } = new ChangeFontSizeCommand();
        public CutCommand CutCommand { get; } = new CutCommand();
        public DeleteCommand DeleteCommand { get; } = new DeleteCommand();
        public PasteCommand PasteCommand { get; } = new PasteCommand();
        public ShowInsertHyperlinkDialogCommand ShowInsertHyperlinkDialogCommand { get; } = new ShowInsertHyperlinkDialogCommand();
        public ToggleBoldCommand ToggleBoldCommand { get; } = new ToggleBoldCommand();
        public ToggleItalicCommand ToggleItalicCommand { get; } = new ToggleItalicCommand();
        public ToggleUnderlineCommand ToggleUnderlineCommand { get; } = new ToggleUnderlineCommand();
    }
}
