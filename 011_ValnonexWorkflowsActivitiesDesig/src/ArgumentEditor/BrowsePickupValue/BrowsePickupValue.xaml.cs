/*
 * Opens the pickup-value browse dialog for a content request and turns the user's choice into a
 * list of pickup references. GetPickupValues builds the view model from the request, attaches the
 * window to the activity's owner window, shows it modally and reads the view model's dynamic
 * content after it closes.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Windows;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.ContentRequest;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowsePickupValue
{
    public partial class BrowsePickupValue : EditorWindow
    {
        public BrowsePickupValue()
        {
            InitializeComponent();
        }

        public BrowsePickupValue(BrowsePickupViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
        }

        public BrowsePickupViewModel ViewModel
        {
            get => (BrowsePickupViewModel)DataContext;
            set => DataContext = value;
        }

        /// <summary>
        /// Returns null when the dialog is cancelled or closed, and a list, possibly empty, when it
        /// is confirmed.
        /// </summary>
        public static IList<PickupReference> GetPickupValues(PropertyNameContentRequest<PickupEditorArgumentsAttribute, PickupReference> request)
        {
            var viewModel = new BrowsePickupViewModel(request);
            var browsePickupValue = new BrowsePickupValue(viewModel);
            // Ties the modal dialog to the window that owns the activity being edited.
            BaseDialogPropertyValueEditor.SetOwnerWindow(request.ActivityModelItem, browsePickupValue);
            var result = browsePickupValue.ShowDialog();
            // ShowDialog yields a nullable bool; only true reads the content, and null content on
            // confirm becomes an empty list, so callers can tell confirm from cancel.
            return result != null && (bool)result ? viewModel.DynamicContent.Content ?? new List<PickupReference>() : null;
        }
    }
}
