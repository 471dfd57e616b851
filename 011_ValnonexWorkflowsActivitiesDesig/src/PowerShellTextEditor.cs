/*
 * Edits a PowerShell script property in a modal text editor and keeps the activity's script
 * parameters in step with the script. After the user confirms, the script text is written to the
 * property. The text is then parsed by PowerShellTextEditorParameterParser together with the
 * existing Parameters dictionary, and the resulting dictionary is stored both in the activity
 * instance's non-public _parameters field and in the Parameters model property.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Text;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Text;
using Valnonex.Workflows.Activities.Design.Converters;
using Valnonex.Workflows.Activities.Design.Helper;

namespace Valnonex.Workflows.Activities.Design
{
    public class PowerShellTextEditor : BaseDialogPropertyValueEditor
    {
        #region Constructors

        #endregion Constructors

        #region Methods

        public override string EditToolTip
        {
            get { return Properties.Resources.InputPowerShellScript; }
        }
        protected override IValueConverter CreateDisplayValueConverter()
        {
            return new AttributeValueToDisplaySingleLineStringConverter();
        }

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            var editWindow = CreateEditWindow(propertyValue);

            var converter = new ModelPropertyEntryToOwnerActivityConverter();
            var activityModelItem = converter.Convert(propertyValue.ParentProperty, typeof(ModelItem), false, null) as ModelItem;
            // The owner lookup happens before the dialog opens, so a property without an owning
            // activity fails without showing the window.
            if (activityModelItem == null)
                throw new Exception(string.Format("Cannot get an activity for property {0}.", propertyValue.ParentProperty.PropertyName));
            SetOwnerWindow(activityModelItem, editWindow);

            if (editWindow.ShowDialog() == true)
            {
                propertyValue.Value = editWindow.ViewModel.Value;

                //Update Parameters
                var parametersProperty = activityModelItem.Properties["Parameters"];
                // Reflection reaches a non-public instance field named _parameters on the current
                // activity object; if either that field or the Parameters property is missing,
                // only the script text is saved.
                var internalParametersField = activityModelItem.GetCurrentValue().GetType().GetField("_parameters", BindingFlags.Instance | BindingFlags.NonPublic);
                if (parametersProperty != null && internalParametersField != null)
                {
                    var newParameters = ExtractScriptParameters(editWindow.ViewModel.Value, parametersProperty.Value.GetCurrentValue() as IDictionary<string, InArgument>);

                    // The field is set on the live object and the property through the model, so
                    // both end up holding the same new dictionary.
                    internalParametersField.SetValue(activityModelItem.GetCurrentValue(), newParameters);
                    parametersProperty.SetValue(newParameters);
                }
            }

            // The view model is detached from the window once the dialog closes, whether the user
            // confirmed or cancelled.
            editWindow.ViewModel = null;
        }

        private TextEditor CreateEditWindow(PropertyValue propertyValue)
        {
            var viewModel = new TextEditorViewModel(IsReadOnly);
            // The cast requires the property value to be a string or null.
            viewModel.Value = (string)propertyValue.Value;
            viewModel.PropertyDisplayName = propertyValue.ParentProperty.DisplayName;
            var editWindow = new TextEditor(viewModel);
            return editWindow;
        }

        private static IDictionary<string, InArgument> ExtractScriptParameters(string source, IDictionary<string, InArgument> parameters)
        {
            return PowerShellTextEditorParameterParser.Extract(source, parameters);
        }

        #endregion Methods
    }
}
