/*
 * Sends search box text to the VariablesBrowseObjectViewModel's filter command, subscribing to the
 * search box right after InitializeComponent creates it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.View
{
    /// <summary>
    /// Interaction logic for VariablesView.xaml
    /// </summary>
    public partial class VariablesView
    {
        public VariablesView()
        {
            InitializeComponent();
            SearchBox.Search += SearchBox_Search;
        }

        /// <summary>
        /// Looked up from DataContext on each search; when it is not a
        /// VariablesBrowseObjectViewModel, the search is ignored.
        /// </summary>
        private ViewModel.BrowseObject.VariablesBrowseObjectViewModel ViewModel
        {
            get { return DataContext as ViewModel.BrowseObject.VariablesBrowseObjectViewModel; }
        }

        private void SearchBox_Search(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.ExecuteFilterCommand(((TextBox)e.Source).Text);
            }
        }
    }
}
