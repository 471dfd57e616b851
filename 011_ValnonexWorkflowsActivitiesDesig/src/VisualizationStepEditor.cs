/*
 * Edits an InArgument<VisualizationStep> property by opening the BrowseVisualizationStep picker.
 * ShowDialog checks the property type and gets the workflow component id through
 * WorkflowVariableManager. It reads the Id of the currently selected step from a literal
 * expression and passes both, with the activity and the read-only flag, to the picker. A returned
 * step replaces the property value as a new InArgument.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
using System.Windows.Data;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.BrowseVisualizationStep;
using Valnonex.Workflows.Activities.Design.Converters;

namespace Valnonex.Workflows.Activities.Design
{
    public class VisualizationStepEditor : BaseDialogPropertyValueEditor
    {
        #region Constructors

        public VisualizationStepEditor()
        {
        }

        #endregion Constructors

        #region Methods

        public override string EditToolTip
        {
            get { return Properties.Resources.EditVisualizationStepToolTip; }
        }
        protected override IValueConverter CreateDisplayValueConverter()
        {
            return new VisualizationStepToDisplayStringConverter();
        }

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            ModelItem activityModelItem;
            var workflowComponentId = GetEditorArguments(propertyValue, out activityModelItem);

            var visualizationStep = GetPropertyValue(propertyValue);

            // With no current literal step, the picker receives Guid.Empty as the selected id.
            var result = BrowseVisualizationStep.GetValue(visualizationStep.HasValue ? visualizationStep.Value.Id : Guid.Empty,
                                                          workflowComponentId,
                                                          activityModelItem,
                                                          IsReadOnly);
            // A result without a value leaves the property unchanged.
            if (result.HasValue)
            {
                // Building the InArgument from the step value stores it as a literal, which
                // GetPropertyValue reads back the next time the dialog opens.
                propertyValue.Value = new InArgument<VisualizationStep>(result.Value);
            }
        }

        /// <summary>
        /// Only an exact InArgument&lt;VisualizationStep&gt; property type is accepted; any other
        /// type throws before the component id is looked up.
        /// </summary>
        private static Guid GetEditorArguments(PropertyValue propertyValue, out ModelItem activityModelItem)
        {
            activityModelItem = GetModelItem(propertyValue);

            var modelProperty = activityModelItem.Properties[propertyValue.ParentProperty.PropertyName];
            if (modelProperty == null)
            {
                throw new Exception($"Model Property {propertyValue.ParentProperty.PropertyName} is not found.");
            }

            if (modelProperty.PropertyType != typeof(InArgument<VisualizationStep>))
            {
                throw new Exception($"InArgument type {modelProperty.PropertyType.FullName} is not found.");
            }

            var manager = new WorkflowVariableManager(activityModelItem);
            return manager.GetWorkflowComponentId();
        }

        /// <summary>
        /// Returns the step only when the argument's expression is a
        /// Literal&lt;VisualizationStep&gt;; a null value or any other expression, such as a bound
        /// variable, gives null.
        /// </summary>
        private static VisualizationStep? GetPropertyValue(PropertyValue propertyValue)
        {
            var value = propertyValue.Value;
            if (value != null)
            {
                var expression = ((Argument)value).Expression;
                if (expression is Literal<VisualizationStep>)
                {
                    return ((Literal<VisualizationStep>)expression).Value;
                }
            }

            return null;
        }

        #endregion Methods
    }
}
