/*
 * Hosts the create-variable dialog and closes it with a positive result only after the view
 * model's save command has run.
 */
using System.Windows;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects
{
    /// <summary>
    /// Interaction logic for CreateVariable.xaml
    /// </summary>
    public partial class CreateVariable : EditorWindow
    {
        public CreateVariable()
        {
            InitializeComponent();
        }

        public CreateVariable(CreateVariableViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }

        public CreateVariableViewModel ViewModel
        {
            get => (CreateVariableViewModel)DataContext;
            set => DataContext = value;
        }

        /// <summary>
        /// Nothing happens unless the save command can execute, so the dialog stays open on input
        /// the command rejects.
        /// </summary>
        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.SaveCommand.CanExecute(null))
            {
                ViewModel.SaveCommand.Execute(null);
                // Set after Execute, so the caller sees a true result only once saving has run;
                // setting it also closes the dialog.
                DialogResult = true;
            }
        }
    }
}
