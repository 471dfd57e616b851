/*
 * Forwards the text of each search request to the DataContext when it implements
 * ISearchItemsContainer. With any other DataContext, a search does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.View
{
    /// <summary>
    /// Interaction logic for PickupStaticView.xaml
    /// </summary>
    public partial class PickupStaticView : UserControl
    {
        public PickupStaticView()
        {
            InitializeComponent();
            this.SearchBox.Search += new RoutedEventHandler(this.SearchBox_Search);
        }

        void SearchBox_Search(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is ISearchItemsContainer)
            {
                ISearchItemsContainer container = this.DataContext as ISearchItemsContainer;
                // The event source is cast to TextBox, so a Search event raised from any other
                // element type throws here.
                container.Search(((TextBox)e.Source).Text);
            }
        }
    }
}
