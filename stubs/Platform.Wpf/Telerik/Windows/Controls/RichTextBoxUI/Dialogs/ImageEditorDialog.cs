// Stand-in for the Telerik UI for WPF library.
using System.Windows;
namespace Telerik.Windows.Controls.RichTextBoxUI.Dialogs
{
    public class ImageEditorDialog : Window
    {
    }
}
