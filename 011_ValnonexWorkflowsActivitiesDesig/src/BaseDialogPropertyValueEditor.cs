/*
 * Provides the shared base for the dialog-style property editors in the workflow designer. It
 * installs a common inline template, exposes a display converter that is built lazily and chosen
 * by subclasses through CreateDisplayValueConverter, and offers static helpers that the derived
 * editors' ShowDialog overrides call. A typical editor resolves the owning activity's ModelItem
 * from the PropertyValue and looks up the matching model property and its editor attribute. It
 * also learns whether that property is a collection, then parents its dialog to the designer
 * window through SetOwnerWindow. The lookup helpers throw when the activity or property cannot be
 * found rather than returning null.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Hosting;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Activities.Presentation.View;
using System.Collections;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Valnonex.WPF.Controls;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.Converters;
using Valnonex.Workflows.Activities.Design.Properties;
using WorkflowModelManager = Valnonex.Workflows.Activities.Design.WorkflowModelManager;

namespace Valnonex.Workflows.Activities.Design
{
    /// <summary>
    /// Derived editors in this code override ShowDialog and may also override EditToolTip and
    /// CreateDisplayValueConverter.
    /// </summary>
    public class BaseDialogPropertyValueEditor : ValueEditorBase
    {
        #region Constructors

        /// <summary>
        /// Cache for DisplayValueConverter; it stays null until the property is first read.
        /// </summary>
        private IValueConverter _displayValueConverter;

        public BaseDialogPropertyValueEditor()
        {
            // The template is looked up by key in the shared argument-editor resources, and the
            // cast throws if that entry is not a DataTemplate.
            InlineEditorTemplate = (DataTemplate)ArgumentEditorResources.GetResources()["DefaultEditorInlineTemplate"];
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Default tooltip text; each derived editor here returns its own resource string instead.
        /// </summary>
        public virtual string EditToolTip
        {
            get { return "Edit value"; }
        }

        public IValueConverter DisplayValueConverter
        {
            // Built on first access through the virtual factory and then reused, so an override of
            // CreateDisplayValueConverter runs at most once per editor instance.
            get
            {
                if (_displayValueConverter == null)
                {
                    _displayValueConverter = CreateDisplayValueConverter();
                }
                return _displayValueConverter;
            }
        }

        protected virtual IValueConverter CreateDisplayValueConverter()
        {
            return new ArgumentToDisplayStringModelItemConverter();
        }

        /// <summary>
        /// Convenience overload that requires the attribute, so a property without T causes an
        /// exception.
        /// </summary>
        protected static bool PrepareIncomingData<T>(PropertyValue propertyValue, out T objectAttributeEditorArgumentsAttribute, out ModelItem activityModelItem) where T : Attribute
        {
            return PrepareIncomingData(propertyValue, out objectAttributeEditorArgumentsAttribute, out activityModelItem, true);
        }

        protected static bool PrepareIncomingData<T>(PropertyValue propertyValue, out T objectAttributeEditorArgumentsAttribute, out ModelItem activityModelItem, bool throwException) where T : Attribute
        {
            // GetModelItem throws if no owning activity is found, so activityModelItem is not null
            // past this line.
            activityModelItem = GetModelItem(propertyValue);
            var modelProperty = activityModelItem.Properties[propertyValue.ParentProperty.PropertyName];
            if (modelProperty == null)
                throw new Exception(string.Format(Valnonex.Workflows.Activities.Design.Properties.Resources.ModelPropertyIsNotUsed, propertyValue.ParentProperty.PropertyName));

            // The attribute is looked up by exact type T on the model property; when it is absent
            // and throwException is false, the out value stays null and the caller must handle it.
            objectAttributeEditorArgumentsAttribute = modelProperty.Attributes[typeof(T)] as T;
            if (objectAttributeEditorArgumentsAttribute == null && throwException)
            {
                throw new Exception(string.Format(Valnonex.Workflows.Activities.Design.Properties.Resources.EditorArgumentsAttributeIsNeeded, propertyValue.ParentProperty.PropertyName));
            }

            // Tells the caller whether the property holds a collection, meaning an array or a
            // generic type whose definition implements IEnumerable; for example
            // List<PickupReference> gives true, while InArgument<int> gives false because
            // InArgument<> is not enumerable.
            return (IsGenericEnumerable(modelProperty.PropertyType) || modelProperty.PropertyType.IsArray);
        }

        private static bool IsGenericEnumerable(Type type)
        {
            return type.IsGenericType && typeof(IEnumerable).IsAssignableFrom(type.GetGenericTypeDefinition());
        }
        protected static void ShowInActiveMessage(EditorRequiredArgumentsAttribute arg)
        {
            // Shows the attribute's InactiveMessage in a plain message box; callers return right
            // after, so no dialog opens.
            MessageBox.Show(arg.InactiveMessage);
        }

        /// <summary>
        /// Reports whether the named property carries an attribute of type T, for example
        /// RequiredArgumentAttribute when setting IsMandatory; a missing activity or property
        /// throws instead of returning false.
        /// </summary>
        protected static bool IsAttributeUsed<T>(ModelItem activityModelItem, string propertyName) where T : Attribute
        {
            if (activityModelItem == null)
                throw new Exception(string.Format(Valnonex.Workflows.Activities.Design.Properties.Resources.CanNotGetActivityProperty, propertyName));

            var modelProperty = activityModelItem.Properties[propertyName];
            if (modelProperty == null)
                throw new Exception(string.Format(Valnonex.Workflows.Activities.Design.Properties.Resources.ModelPropertyIsNotUsed, propertyName));
            var attributeValue = modelProperty.Attributes[typeof(T)] as T;
            if (attributeValue == null)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Attribute-free variant for editors that build their own arguments attribute; it makes
        /// the same activity and property checks and returns the same collection flag.
        /// </summary>
        protected static bool PrepareIncomingData(PropertyValue propertyValue, out ModelItem activityModelItem)
        {
            activityModelItem = GetModelItem(propertyValue);
            var modelProperty = activityModelItem.Properties[propertyValue.ParentProperty.PropertyName];
            if (modelProperty == null)
                throw new Exception(string.Format("Model Property {0} is not used.", propertyValue.ParentProperty.PropertyName));

            return (IsGenericEnumerable(modelProperty.PropertyType) || modelProperty.PropertyType.IsArray);
        }

        /// <summary>
        /// Parents a dialog window to the designer view found in the activity's editing context, so
        /// the dialog opens over the designer; when no WindowHelperService is registered, the
        /// window is left without an owner.
        /// </summary>
        public static void SetOwnerWindow(ModelItem activityModelItem, Window window)
        {
            // Get the editing context from the model item
            var context = new WorkflowModelManager().GetEditingContext(activityModelItem);
            DependencyObject designerView = context.Services.GetService<DesignerView>();
            var windowHelper = context.Services.GetService<WindowHelperService>();
            if (windowHelper != null)
            {
                var x = windowHelper.TrySetWindowOwner(designerView, window);
            }
        }

        protected static ModelItem GetModelItem(PropertyValue propertyValue)
        {
            var converter = new ModelPropertyEntryToOwnerActivityConverter();
            // A result that is not a ModelItem becomes null through the as cast and triggers the
            // exception below.
            var activityModelItem = converter.Convert(propertyValue.ParentProperty, typeof(ModelItem), false, null) as ModelItem;
            if (activityModelItem == null)
                throw new Exception(string.Format(Valnonex.Workflows.Activities.Design.Properties.Resources.CanNotGetActivityProperty, propertyValue.ParentProperty.PropertyName));
            return activityModelItem;
        }
        #endregion Methods
    }
}
