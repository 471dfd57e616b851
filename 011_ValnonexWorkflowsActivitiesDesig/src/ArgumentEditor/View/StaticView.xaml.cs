/*
 * Sends search box text to the static browse view model's filter command, and asks it for the next
 * page once the list is scrolled to its bottom.
 */
using System.Windows;
using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.View
{
    /// <summary>
    /// Interaction logic for StaticView.xaml
    /// </summary>
    public partial class StaticView 
    {
        public StaticView()
        {
            InitializeComponent();
            SearchBox.Search += SearchBox_Search;
        }

        /// <summary>
        /// Read again from DataContext on each use; it is null when DataContext is not a
        /// StaticBrowseObjectViewModel, and both handlers then do nothing.
        /// </summary>
        private ViewModel.BrowseObject.StaticBrowseObjectViewModel ViewModel
        {
            get { return DataContext as ViewModel.BrowseObject.StaticBrowseObjectViewModel; }
        }

        private void SearchBox_Search(object sender, RoutedEventArgs e)
        {
            if (ViewModel != null)
            {
                // e.Source is cast to TextBox, so the search event must come from a TextBox.
                ViewModel.ExecuteFilterCommand(((TextBox) e.Source).Text);
            }
        }

        public void ListView_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (ViewModel != null)
            {
                double previousVerticalOffset = e.VerticalOffset;
                double maxVerticalOffset = e.ExtentHeight - e.ViewportHeight;
                // Pages only when the offset equals extent minus viewport and is not zero; with
                // extent 500 and viewport 200 it fires at offset 300, while a list that fits its
                // viewport gives 0 and never pages.
                if (previousVerticalOffset == maxVerticalOffset && previousVerticalOffset != 0d && maxVerticalOffset != 0d)
                {
                    //user scroll down to end of items list 
                    if (ViewModel.IsNextPage)
                        ViewModel.LoadNextData();
                }
            }
        }
    }
}
