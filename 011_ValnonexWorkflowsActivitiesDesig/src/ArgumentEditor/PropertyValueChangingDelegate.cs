/*
 * A callback signature taking the property name, model item, new value and old value, and
 * returning a bool.
 */
using System.Activities.Presentation.Model;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor
{
    public delegate bool PropertyValueChangingDelegate(string propertyName, ModelItem modelItem, object newValue, object oldValue);
}
