/*
 * Edits a localizable text property in the workflow designer, either as localized text or as a
 * string variable or expression. ShowDialog decides which dialog to open from the last command
 * parameter recorded by CustomEditModeSwitchButton. The localized-text dialog edits a copy of the
 * current ResourceDescriptor. The variable browser instead stores a descriptor that holds only an
 * InputVariableObjectReference and then processes the internal arguments under the editor prefix.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Text;
using Valnonex.Workflows.Activities.Design.Converters;
using System.Activities.Presentation.PropertyEditing;
using System.Windows.Data;
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Windows;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel;
using Valnonex.Workflows.Activities.Design.Controls;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Text;

namespace Valnonex.Workflows.Activities.Design
{
    public class LocalizableTextEditor : BaseDialogPropertyValueEditor
    {
        #region Constructors

        public LocalizableTextEditor()
        {
            // The inline template comes from the shared argument editor resources; the cast gives
            // null if the key is missing or of another type.
            InlineEditorTemplate = ArgumentEditor.ArgumentEditorResources.GetResources()["StringEditorInlineTemplate"] as DataTemplate;
        }

        #endregion

        #region Public Properties

        public override string EditToolTip => Resources.EditLocalizableTextToolTip;

        #endregion

        #region IValueConvertable Implementations

        /// <summary>
        /// Values are shown in the property grid as a single line of text.
        /// </summary>
        protected override IValueConverter CreateDisplayValueConverter()
        {
            return new AttributeValueToDisplaySingleLineStringConverter();
        }

        #endregion

        #region Overrides

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            // The command parameter is read before anything else, because it selects between the
            // localized-text dialog and the variable browser.
            var commandParameter = CustomEditModeSwitchButton.LastCommandParameter;

            ArgumentEditor.EditorArguments.LocalizationTextEditorArgumentsAttribute editorAttribute;
            ModelItem activityModelItem;

            PrepareIncomingData(propertyValue, out editorAttribute, out activityModelItem);

            // The text is marked mandatory when the edited property carries
            // RequiredArgumentAttribute on the activity.
            editorAttribute.IsMandatory = IsAttributeUsed<RequiredArgumentAttribute>(activityModelItem, propertyValue.ParentProperty.PropertyName);
            editorAttribute.AttributeName = propertyValue.ParentProperty.PropertyName;

            if (string.IsNullOrEmpty(editorAttribute.Prefix))
            {
                // A missing prefix falls back to the property name, so later argument processing
                // always has a prefix.
                editorAttribute.Prefix = propertyValue.ParentProperty.PropertyName;
            }

            var valueDescriptor = GetValueResourceDescriptor(propertyValue);
            var componentId = GetComponentID(activityModelItem);

            if ("StringEditor".Equals(commandParameter))
            {
                // The dialog works on a clone, or on a new empty descriptor when the value is not
                // a ResourceDescriptor, so the current value stays untouched until a result comes
                // back.
                var viewModel = new LocalizableTextEditorViewModel(editorAttribute, valueDescriptor?.Clone() ?? new ResourceDescriptor(), componentId, activityModelItem, propertyValue, IsReadOnly, false);
                var outputDescriptor = LocalizableTextEditorDialog.EditLocalization(viewModel);

                if (outputDescriptor != null)
                {
                    // A null result leaves the value unchanged. An accepted result has its
                    // variable reference cleared, so the property holds text rather than a
                    // variable.
                    outputDescriptor.ObjectReference = null;
                    propertyValue.Value = outputDescriptor;
                }

                return;
            }

            object outVariableName = null;

            // Only an existing input-variable reference preselects its expression in the browser.
            if (valueDescriptor != null && valueDescriptor.ObjectReference != null && valueDescriptor.ObjectReference is InputVariableObjectReference)
            {
                outVariableName = ((InputVariableObjectReference)valueDescriptor.ObjectReference).Expression;
            }

            var browseVariableExpressionViewModel = new BrowseVariableExpressionViewModel(activityModelItem, typeof(string), outVariableName, false, IsReadOnly);
            var dialogResult = browseVariableExpressionViewModel.ShowDialog();

            // A null or false dialog result leaves the property unchanged.
            if (!dialogResult.GetValueOrDefault())
            {
                return;
            }

            var objectReference = new InputVariableObjectReference()
            {
                Expression = browseVariableExpressionViewModel.Value as string,
                IsExpression = browseVariableExpressionViewModel.IsExpression
            };

            // The new descriptor carries only the reference, so it replaces any localized text
            // that was stored before.
            propertyValue.Value = new ResourceDescriptor
            {
                ObjectReference = objectReference
            };

            var argumentProcessor = new InternalArgumentProcessor(propertyValue, activityModelItem, editorAttribute.Prefix);
            argumentProcessor.Process(editorAttribute.Prefix, typeof(string), objectReference);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Gives null when the value is not a ResourceDescriptor.
        /// </summary>
        private static ResourceDescriptor GetValueResourceDescriptor(PropertyValue propertyValue)
        {
            return propertyValue.Value as ResourceDescriptor;
        }

        private static Guid GetComponentID(ModelItem activityModelItem)
        {
            var manager = new WorkflowVariableManager(activityModelItem);
            return manager.GetWorkflowComponentId();
        }

        #endregion
    }
}
