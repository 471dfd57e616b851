/*
 * Hosts the object-reference browse dialog, whose bindings work against the view model that the
 * second constructor stores as the window's data context.
 */
using System.Windows;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects
{
    /// <summary>
    /// Interaction logic for BrowseObjectReference.xaml
    /// </summary>
    public partial class BrowseObjectReference : EditorWindow
    {
        public BrowseObjectReference()
        {
            InitializeComponent();
        }

        public BrowseObjectReference(BrowseObjectReferenceViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }

        public BrowseObjectReferenceViewModel ViewModel
        {
            // Reading this throws if the data context holds any other type; an unset context
            // yields null.
            get => (BrowseObjectReferenceViewModel)DataContext;
            set => DataContext = value;
        }
    }
}
