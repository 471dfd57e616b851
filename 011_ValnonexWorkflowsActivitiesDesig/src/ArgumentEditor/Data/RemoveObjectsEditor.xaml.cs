/*
 * The code-behind for a dialog bound to a RemoveObjectsViewModel through its DataContext. OK runs
 * the save command and Clear runs the clear command. Each button closes the dialog with a true
 * result only if its command can execute.
 */
using System.Windows;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Data
{
    /// <summary>
    /// Interaktionslogik für RemoveObjectsEditor.xaml
    /// </summary>
    public partial class RemoveObjectsEditor : EditorWindow
    {
        public RemoveObjectsEditor()
        {
            InitializeComponent();
        }

		public RemoveObjectsEditor(RemoveObjectsViewModel viewModel)
            : this()
        {
            ViewModel = viewModel;
        }

        public RemoveObjectsViewModel ViewModel
        {
            get { return (RemoveObjectsViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        #region Events

		private void ButtonOk_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.SaveCommand.CanExecute(null))
            {
                ViewModel.SaveCommand.Execute(null);
                DialogResult = true;
            }
        }

		private void ButtonClear_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.ClearCommand.CanExecute(null))
            {
                ViewModel.ClearCommand.Execute(null);
                // Clearing also closes with true, so the caller cannot tell a clear from a save by
                // DialogResult alone.
                DialogResult = true;
            }
        }

        #endregion
    }
}
