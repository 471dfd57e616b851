/*
 * A callback signature for a property change, carrying the property name, model item, new value,
 * old value and a selection flag.
 */
using System.Activities.Presentation.Model;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor
{
    public delegate void PropertyValueChangedDelegate(string propertyName, ModelItem modelItem, object newValue, object oldValue, bool isSelectionChanged);
}
