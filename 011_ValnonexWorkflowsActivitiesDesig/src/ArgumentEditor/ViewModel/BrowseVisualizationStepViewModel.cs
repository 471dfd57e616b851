using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.WPF.Controls.Commands;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseVisualizationStep;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Clients;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.VisualizationStep;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel
{
    /// <summary>
    /// Lists the visualization steps of a workflow component, lets the author add one, and saves
    /// the group back. The step with the original id starts selected.
    /// </summary>
    public class BrowseVisualizationStepViewModel : ViewModelBase
    {
        private readonly VisualizationStepClient _client;
        private readonly WorkflowVisualStepLocalizedResourceSet _group;
        private LocalizedVisualizationStep _selectedItem;

        public BrowseVisualizationStepViewModel(Guid originalId, Guid componentId, bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
            _client = new VisualizationStepClient(componentId);

            var result = _client.GetVisualGroup();
            if (result.IsValid && result.Result != null)
            {
                _group = result.Result;
            }
            else
            {
                _group = new WorkflowVisualStepLocalizedResourceSet();
                SetError(result.ErrorMessage);
            }

            Items = new ObservableCollection<LocalizedVisualizationStep>(
                _group.VisualSteps.OrderBy(step => step.Position).Select(step => new LocalizedVisualizationStep(step)));
            _selectedItem = Items.FirstOrDefault(item => item.Id == originalId);
            AddCommand = new DelegateCommand(OnAddExecute, obj => !IsReadOnly);
        }

        public ObservableCollection<LocalizedVisualizationStep> Items { get; }

        public LocalizedVisualizationStep SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        public ICommand AddCommand { get; }

        /// <summary>
        /// Opens the step editor for a new step placed after the last one; a confirmed step is
        /// added to the group and selected.
        /// </summary>
        private void OnAddExecute(object obj)
        {
            var step = new LocalizedVisualizationStep { Position = Items.Count == 0 ? 0 : Items.Max(item => item.Position) + 1 };
            var edited = EditVisualizationStep.EditVisualStep(step);
            if (edited == null)
                return;

            Items.Add(edited);
            _group.VisualSteps.Add(edited.Model);
            SelectedItem = edited;
        }

        /// <summary>
        /// Sends the group, with any added steps, back to the repository.
        /// </summary>
        public bool UpdateVisualGroup()
        {
            if (IsReadOnly)
                return true;
            return _client.UpdateVisualGroup(_group);
        }
    }
}
