// Stand-in for the Telerik UI for WPF library.
namespace Telerik.Windows.Documents.RichTextBoxCommands
{
    public class ToggleUnderlineCommand : RichTextBoxCommandBase
    {
    }
}
