/*
 * Code-behind for a user control whose layout and bindings all come from its XAML; the constructor
 * only loads that markup.
 */
using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.View;

/// <summary>
///     Interaction logic for DynamicColumnAttributeView.xaml
/// </summary>
public partial class DynamicColumnAttributeView : UserControl
{
    public DynamicColumnAttributeView()
    {
        InitializeComponent();
    }
}
