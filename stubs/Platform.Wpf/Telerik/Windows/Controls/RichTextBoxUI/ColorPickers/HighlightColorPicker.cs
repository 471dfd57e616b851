// Stand-in for the Telerik UI for WPF library.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Telerik.Windows.Controls.RichTextBoxUI.ColorPickers
{
    public class HighlightColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(nameof(SelectedColor), typeof(Color), typeof(HighlightColorPicker));

        public Color SelectedColor { get => (Color)GetValue(SelectedColorProperty); set => SetValue(SelectedColorProperty, value); }
    }
}
