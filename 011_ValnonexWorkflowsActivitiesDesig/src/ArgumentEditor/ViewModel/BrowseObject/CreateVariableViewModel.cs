using System.Activities.Presentation.Model;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.BrowseObject
{
    /// <summary>
    /// Asks for the name of a new workflow variable. The name is suggested from the activity and
    /// property names; subclasses add the rules a name must meet.
    /// </summary>
    public class CreateVariableViewModel : ContentViewModel
    {
        private string _variableName;

        public CreateVariableViewModel(ModelItem modelItem, string activityName, string propertyName)
        {
            ModelItem = modelItem;
            ActivityName = activityName;
            PropertyName = propertyName;
            _variableName = (activityName ?? string.Empty) + (propertyName ?? string.Empty);
        }

        public ModelItem ModelItem { get; }

        public string ActivityName { get; }

        public string PropertyName { get; }

        public string VariableName
        {
            get => _variableName;
            set
            {
                _variableName = value;
                RaisePropertyChanged(() => VariableName);
            }
        }
    }
}
