// Stand-in for the Telerik UI for WPF library.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Telerik.Windows.Controls.RichTextBoxUI
{
    public class RadRichTextBoxRibbonUI : ItemsControl
    {
        public static readonly DependencyProperty RichTextCommandProperty = DependencyProperty.RegisterAttached("RichTextCommand", typeof(ICommand), typeof(RadRichTextBoxRibbonUI));

        public static ICommand GetRichTextCommand(DependencyObject element) => (ICommand)element.GetValue(RichTextCommandProperty);

        public static void SetRichTextCommand(DependencyObject element, ICommand value) => element.SetValue(RichTextCommandProperty, value);
    }
}
