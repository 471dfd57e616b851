using System.Activities.Presentation.Model;
using System.Windows;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls
{
    /// <summary>
    /// Common root of the argument editor dialogs: a modal tool window centred on its owner.
    /// </summary>
    public class EditorWindow : Window
    {
        public EditorWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            Width = 640;
            Height = 480;
        }

        /// <summary>
        /// Asks for the name of a new output variable; null when the dialog is cancelled. The
        /// caller creates the variable with the type it needs.
        /// </summary>
        protected static string GetNewVariable(ModelItem activityModelItem, string activityName, string propertyName, Window owner)
        {
            var viewModel = new CreateOutVariableViewModel(activityModelItem, activityName, propertyName);
            var dialog = new CreateVariable(viewModel)
            {
                Owner = owner,
                Title = Properties.Resources.CreateNewVariableTitle
            };
            return dialog.ShowDialog() == true ? viewModel.VariableName?.Trim() : null;
        }
    }
}
