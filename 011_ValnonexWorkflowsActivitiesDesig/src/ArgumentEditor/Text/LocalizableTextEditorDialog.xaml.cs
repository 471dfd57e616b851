/*
 * Shows a modal dialog for editing localizable text and returns the edited resource descriptor
 * only when the user confirms with OK. EditLocalization builds the dialog around the given view
 * model. Once the window has loaded, it fetches the localizations and runs the optional row-height
 * callback. It then attaches the dialog to the activity's owner window and blocks until the dialog
 * closes. On confirmation it reads the descriptor and then detaches the view model from the
 * dialog.
 */
using System.Media;
using System.Windows;
using System.Windows.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Text;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Text
{
    /// <summary>
    /// Interaction logic for LocalizableTextEditorDialog.xaml
    /// </summary>
    public partial class LocalizableTextEditorDialog : EditorWindow
    {
        public LocalizableTextEditorDialog()
        {
            InitializeComponent();
        }

        public LocalizableTextEditorDialog(LocalizableTextEditorViewModel viewModel)
        {
            // The view model becomes the DataContext before the XAML content is built, so bindings
            // see it from the start.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public LocalizableTextEditorViewModel ViewModel
        {
            // Yields null when DataContext is unset or holds another type.
            get { return DataContext as LocalizableTextEditorViewModel; }
            set { DataContext = value; }
        }

        public static ResourceDescriptor EditLocalization(LocalizableTextEditorViewModel viewModel)
        {
            var dialog = new LocalizableTextEditorDialog( viewModel);
            // Localizations are fetched only after the window has loaded, and the row-height
            // callback runs only if one is assigned.
            dialog.Loaded += ( sender, args ) => {
                viewModel.GetLocalizations();
                if (viewModel.PlaceHolderViewModel.UpdateRowHeightsAfterLoad != null)
                {
                    viewModel.PlaceHolderViewModel.UpdateRowHeightsAfterLoad.Invoke();
                }
            };
            BaseDialogPropertyValueEditor.SetOwnerWindow(viewModel.ActivityModelItem, dialog);
            var result = dialog.ShowDialog();

            // ShowDialog returns a nullable bool, and only true counts as confirmation; closing or
            // cancelling yields null.
            if (result.HasValue && result.Value)
            {
                // The descriptor is captured first because the next lines clear the placeholder
                // view model and the dialog's DataContext.
                var returnValue = viewModel.ResourceDescriptor;
                dialog.ViewModel.PlaceHolderViewModel = null;
                dialog.ViewModel = null;
                return returnValue;
            }

            return null;
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
