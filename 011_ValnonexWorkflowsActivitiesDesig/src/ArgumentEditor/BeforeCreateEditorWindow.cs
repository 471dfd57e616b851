using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor
{
    /// <summary>
    /// Is use when UiProperty is Opening Editor window for use out of PropertyEditing.PropertyValue 
    /// </summary>
    /// <param name="activityModelItem">
    /// The activity context model item.
    /// </param>
    /// <param name="propertyValue">
    /// The property value.
    /// </param>
    /// <param name="args">
    /// The window initialization argument.
    /// </param>
    public delegate bool BeforeCreateEditorWindowDelegate(ModelItem activityModelItem, PropertyValue propertyValue, BeforeCreateEditorWindowArgs args);
}
