using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
using System.Windows.Data;
using Valnonex.Workflows.Activities.Design.Converters;
using WorkflowModelManager = Valnonex.Workflows.Activities.Design.WorkflowModelManager;

namespace Valnonex.Workflows.Activities.Design
{
    /// <summary>
    /// Opens the framework dynamic argument dialog on the dictionary property of the owning
    /// activity.
    /// </summary>
    public class DynamicArgumentDictionaryEditor : BaseDialogPropertyValueEditor
    {
        #region Methods

        public override string EditToolTip
        {
            get { return Properties.Resources.ConfigureArguments; }
        }

        protected override IValueConverter CreateDisplayValueConverter()
        {
            return new ArgumentDictionaryConverter();
        }

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            // A converter for getting the owner
            var c = new ModelPropertyEntryToOwnerActivityConverter();

            // First we need to get the ModelItem for the activity that has the dictionary property
            var owner = (ModelItem)c.Convert(propertyValue.ParentProperty, typeof(ModelItem), false, null);

            // Then we get the ModelItem for the activity itself and the editing context from the owner
            var activityModelItem = (ModelItem)c.Convert(propertyValue.ParentProperty, typeof(ModelItem), true, null);
            var context = new WorkflowModelManager().GetEditingContext(owner);

            // Now using the name of the property, get the ModelItemDictionary for it
            var dictionary = activityModelItem.Properties[propertyValue.ParentProperty.PropertyName].Dictionary;

            // Finally, set up the DynamicArgumentDesignerOptions and call the method
            var options = new DynamicArgumentDesignerOptions { Title = propertyValue.ParentProperty.DisplayName };
            if (DynamicArgumentDialog.ShowDialog(owner, dictionary, context, owner.View, options))
            {
                // Assigning null and then the same object again forces a change notification, so
                // the displayed summary refreshes after the dictionary was edited in place.
                var data = propertyValue.Value;
                propertyValue.Value = null;
                propertyValue.Value = data;
            }
        }

        #endregion Methods
    }
}
