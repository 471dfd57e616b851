/*
 * Passes search box text to the DataContext's Search method when the DataContext implements
 * ISearchItemsContainer, subscribing to the search box right after InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.View
{
    /// <summary>
    /// Interaction logic for VariableView.xaml
    /// </summary>
    public partial class VariableView
    {
        public VariableView()
        {
            InitializeComponent();
            SearchBox.Search += SearchBox_Search;
        }

        private void SearchBox_Search(object sender, RoutedEventArgs e)
        {
            // Any other DataContext, including null, ignores the search; the text comes from
            // e.Source, which must be a TextBox.
            if(DataContext is ISearchItemsContainer)
            {
                var vm = DataContext as ISearchItemsContainer;
                vm.Search(((TextBox)e.Source).Text);
            }
        }

    }
}
