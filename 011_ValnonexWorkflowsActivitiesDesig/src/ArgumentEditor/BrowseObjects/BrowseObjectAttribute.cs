/*
 * Hosts the object-attribute browse dialog and exposes its data context as a typed view model, set
 * by the view-model constructor and used by the XAML bindings.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseObjects
{
    /// <summary>
    /// Interaction logic for BrowseObjectAttribute.xaml
    /// </summary>
    public partial class BrowseObjectAttribute : EditorWindow
    {
        public BrowseObjectAttribute()
        {
            InitializeComponent();
        }

        public BrowseObjectAttribute(ObjectAttributeBrowseObjectViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }

        public ObjectAttributeBrowseObjectViewModel ViewModel
        {
            // A direct cast, so a data context of any other type throws instead of returning null.
            get => (ObjectAttributeBrowseObjectViewModel)DataContext;
            set => DataContext = value;
        }
    }
}
