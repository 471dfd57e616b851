// Stand-in for the Actipro SyntaxEditor library.
using System.Windows.Controls;
using ActiproSoftware.Text.Implementation;
namespace ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives
{
    public class EditorView : Control
    {
        public TextSnapshot CurrentSnapshot { get; set; }
    }
}
