/*
 * Hosts an editor window for one dynamic column, with a DynamicColumnEditorViewModel as its
 * DataContext. The view-model constructor gives the column a data provider from the window's
 * resources and refreshes it straight away. The masked width input checks each new value and marks
 * the change handled when the check fails.
 */
using System.Windows;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.ViewModel;
using Telerik.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.Controls.PlaceHolderRichEditor.DynamicTable.View;

/// <summary>
///     Interaction logic for DynamicColumnEditor.xaml
/// </summary>
public partial class DynamicColumnEditor : EditorWindow
{
    public DynamicColumnEditor()
    {
        InitializeComponent();
    }

    public DynamicColumnEditor(DynamicColumnEditorViewModel viewModel)
    {
        InitializeComponent();

        // Assigned first, because every later ViewModel read goes through DataContext.
        ViewModel = viewModel;
        if (ViewModel.DynamicColumn != null)
        {
            // Has to be loaded on initial load because when the user changes the column format the binding for the column attributes is not updated.
            ViewModel.DynamicColumn.ColumnFormatObjectDataProvider =
                (System.Windows.Data.ObjectDataProvider)FindResource("ColumnFormatObjectDataProvider");
            // Called after the provider is assigned, so the refresh works on the instance found in
            // this window's resources.
            ViewModel.DynamicColumn.UpdateColumnFormatObjectDataProvider();
        }
    }

    public DynamicColumnEditorViewModel ViewModel
    {
        get => (DynamicColumnEditorViewModel)DataContext;

        set => DataContext = value;
    }

    private void RadMaskedTextBox_ValueChanging(object sender, RoutedEventArgs e)
    {
        if (ViewModel == null) { return; }
        var radMaskedTextBox = sender as RadMaskedTextInput;
        if (radMaskedTextBox != null)
        {
            string newValue = radMaskedTextBox.Value;
            // Handled is true exactly when the width check returns false for the typed value under
            // the column's 100% width flag.
            e.Handled = !DynamicColumnViewModel.IsWidthFormatValid(ViewModel.DynamicColumn.IsTableWidth100, newValue);
        }
    }
}
