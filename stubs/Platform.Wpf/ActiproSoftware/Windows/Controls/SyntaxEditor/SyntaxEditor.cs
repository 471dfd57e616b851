// Stand-in for the Actipro SyntaxEditor library.
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Text.Implementation;
namespace ActiproSoftware.Windows.Controls.SyntaxEditor
{
    public class SyntaxEditor : Control
    {
        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register(nameof(Document), typeof(EditorDocument), typeof(SyntaxEditor));

        public EditorDocument Document { get => (EditorDocument)GetValue(DocumentProperty); set => SetValue(DocumentProperty, value); }
    }
}
