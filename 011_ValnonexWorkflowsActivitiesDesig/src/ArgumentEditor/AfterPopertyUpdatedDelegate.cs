using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor
{
    /// <summary>
    /// Is use when UiProperty IsPropertyValueUpdating is not fire when the designer use again the PropertyValue object to persist UiProperty data
    /// for use note to add as subscriber on the second UiProperty region see <see cref="ActivityAttributeSelectionArgumentDialog"/>
    /// </summary>
    /// <param name="activityModelItem">
    /// The activity context model item.
    /// </param>
    /// <param name="propertyValue">
    /// The property value.
    /// </param>
    public delegate void AfterPopertyUpdatedDelegate(ModelItem activityModelItem, PropertyValue propertyValue);
}
