/*
 * Hosts the variable browse dialog and keeps its view model in step with typed expression text, so
 * that view model can refresh its content as the user types.
 */
using System.Windows;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects
{
    /// <summary>
    /// Interaction logic for BrowseVariables.xaml
    /// </summary>
    public partial class BrowseVariables : EditorWindow
    {
        public BrowseVariables()
        {
            InitializeComponent();
        }

        public BrowseVariables(VariablesBrowseObjectViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            // Only this constructor wires the handler, so each text change passes the new text to
            // the view model; the parameterless one leaves it unsubscribed.
            Expression.SubscribeTextChanged(value => ViewModel.RefreshExpressionContent(value));
        }

        public VariablesBrowseObjectViewModel ViewModel
        {
            get => (VariablesBrowseObjectViewModel)DataContext;
            set => DataContext = value;
        }
    }
}
