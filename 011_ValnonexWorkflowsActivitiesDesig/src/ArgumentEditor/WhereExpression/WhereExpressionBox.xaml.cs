/*
 * Lets a WhereExpressionViewModel open a modal WhereExpressionEditor through this control.
 * Whenever the DataContext becomes such a view model, its EditAction is set to Edit. Edit shows
 * the editor as a dialog owned by this control's window and reports whether the dialog was
 * accepted.
 */
using System.Windows;
using System.Windows.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.WhereExpression;
using Valnonex.Workflows.Activities.Design.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.WhereExpression
{
    /// <summary>
    /// Interaction logic for WhereExpressionBox.xaml
    /// </summary>
    public partial class WhereExpressionBox : UserControl
    {
        public WhereExpressionBox()
        {
            InitializeComponent();
            DataContextChanged += WhereExpressionBoxDataContextChanged;
        }

        private void WhereExpressionBoxDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.EditAction = Edit;
            }
        }


        public WhereExpressionViewModel ViewModel
        {
            get { return DataContext as WhereExpressionViewModel; }
            set { DataContext = value; }
        }

        private bool Edit(WhereExpressionViewModel whereExpressionViewModel)
        {
            var editor = new WhereExpressionEditor(whereExpressionViewModel);
            // Window.GetWindow returns null when this control is not inside a window, and the
            // dialog then has no owner.
            editor.Owner = Window.GetWindow(this);

            bool? result = editor.ShowDialog();


            // A null dialog result is treated as false.
            return result ?? false;
        }
    }
}
