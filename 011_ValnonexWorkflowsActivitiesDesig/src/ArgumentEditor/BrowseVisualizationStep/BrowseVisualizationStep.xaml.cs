/*
 * Shows a modal dialog for picking a visualization step and copies the chosen step into a new
 * value. GetValue creates the view model but assigns it only when the window's Loaded event fires.
 * While the dialog is open, a left double-click adds the selected item, and OK updates the visual
 * group before closing with a positive result.
 */
using System;
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Input;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseVisualizationStep
{
    public partial class BrowseVisualizationStep : EditorWindow
    {
        public BrowseVisualizationStep()
        {
            InitializeComponent();
        }

        public BrowseVisualizationStepViewModel ViewModel
        {
            // Uses as, so this is null until Loaded has assigned the view model or if the data
            // context has another type.
            get => DataContext as BrowseVisualizationStepViewModel;
            set => DataContext = value;
        }

        /// <summary>
        /// Returns null unless the dialog closes with true; otherwise it copies display string, id
        /// and position from the selected item.
        /// </summary>
        public static VisualizationStep? GetValue(Guid originalId, Guid componentId, ModelItem activityModelItem, bool isReadOnly)
        {
            var viewModel = new BrowseVisualizationStepViewModel(originalId, componentId, isReadOnly);
            var browseVisualizationStep = new BrowseVisualizationStep();
            // The data context is set after loading, not before ShowDialog, so bindings first see
            // it once the window is loaded.
            browseVisualizationStep.Loaded += (sender, args) => (sender as BrowseVisualizationStep).ViewModel = viewModel;
            // With no activity model item the dialog is shown without an owner window.
            if (activityModelItem != null)
            {
                BaseDialogPropertyValueEditor.SetOwnerWindow(activityModelItem, browseVisualizationStep);
            }
            var result = browseVisualizationStep.ShowDialog();
            if (result.HasValue && result.Value)
            {
                var selectedItem = viewModel.SelectedItem;
                return new VisualizationStep
                {
                    DisplayString = selectedItem.DisplayString,
                    Id = selectedItem.Id,
                    Position = selectedItem.Position
                };
            }

            return null;
        }

        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only the left button adds, and nothing is added while the step grid is read-only.
            if (e.ChangedButton == MouseButton.Left &&
                !VisualStepGrid.IsReadOnly)
            {
                ViewModel.AddCommand.Execute(ViewModel.SelectedItem);
            }
        }

        private void OnOKClick(object sender, RoutedEventArgs e)
        {
            // The visual group is updated before DialogResult is set, because setting it closes
            // the window.
            ViewModel.UpdateVisualGroup();
            DialogResult = true;
        }
    }
}
