/*
 * Window that edits parameters through a ParametersViewModel held as its DataContext; that view
 * model also decides whether the grid's first two columns can be edited.
 */
using System.CodeDom.Compiler;
using System.Windows;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Parameters
{
    public partial class ParametersEditor : EditorWindow {
        public ParametersEditor() {
            InitializeComponent();
        }

        public ParametersEditor(ParametersViewModel viewModel) {
            InitializeComponent();
            ViewModel = viewModel;
            // The lambda reads ViewModel on each call, so if DataContext changes later, the new
            // view model's ActivityModelItem is used.
            ViewModel.GetNewVariable = () => GetNewVariable(ViewModel.ActivityModelItem, string.Empty, string.Empty, this);
            // Loading waits for the Loaded event and always targets the constructor's view model,
            // not whatever DataContext holds then.
            Loaded += (e, a) => viewModel.LoadData();
        }

        public ParametersViewModel ViewModel {
            get => (ParametersViewModel) DataContext;
            set {
                DataContext = value;
                if (value != null) {
                    // A null value leaves the earlier read-only flags as they were.
                    ParametersGrid.Columns[0].IsReadOnly = !value.AllowEditName;
                    ParametersGrid.Columns[1].IsReadOnly = !value.AllowEditType;
                }
            }
        }
    }
}
