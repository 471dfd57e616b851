/*
 * A property-grid dialog editor for a list of ObjectExpressionParameter, shown as text through
 * ParametersToStringConverter. ShowDialog reads the editor attribute and activity item, then lets
 * an optional callback cancel or adjust the read-only flag and initial state. It then opens a
 * parameters window seeded from the current value. On OK it writes the new list back, adds
 * matching InternalArguments entries and calls the optional after-update callback.
 */
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters;
using Valnonex.Workflows.Activities.Design.Converters;
using Valnonex.Workflows.Activities.Design.Properties;
using ParametersEditorWindow = Valnonex.Workflows.Activities.Design.ArgumentEditor.Parameters.ParametersEditor;

namespace Valnonex.Workflows.Activities.Design
{
    public class ParametersEditor : BaseDialogPropertyValueEditor
    {
        public override string EditToolTip
        {
            get { return Resources.EditObjectAttributeToolTip; }
        }

        protected override IValueConverter CreateDisplayValueConverter()
        {
            return new ParametersToStringConverter();
        }

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            ModelItem activityModelItem;
            ParametersEditorArgumentsAttribute parametersEditorArgumentsAttribute;
            PrepareIncomingData(propertyValue, out parametersEditorArgumentsAttribute, out activityModelItem);

            // Before show
            var beforeCreateEditorWindowArgs = new BeforeCreateEditorWindowArgs { OverridenIsReadOnly = IsReadOnly, InitialState = ParametersState.NoParameters};
            var showUi = true;
            if (parametersEditorArgumentsAttribute.BeforeCreateEditorWindow != null)
            {
                // The callback's result decides whether the window opens, and false leaves
                // everything unchanged.
                showUi = parametersEditorArgumentsAttribute.BeforeCreateEditorWindow(activityModelItem, propertyValue, beforeCreateEditorWindowArgs);
            }

            if (showUi == false)
            {
                return;
            }

            // The current value for the parameters
            var parametersModelProperty = activityModelItem.Properties[propertyValue.ParentProperty.PropertyName];
            var browseWindow = CreateBrowseWindow(parametersModelProperty, propertyValue, activityModelItem, beforeCreateEditorWindowArgs.InitialState, beforeCreateEditorWindowArgs.OverridenIsReadOnly, parametersEditorArgumentsAttribute);
            SetOwnerWindow(activityModelItem, browseWindow);
            // ShowDialog returns a nullable bool, so only an explicit true commits. Cancel or
            // close with null changes nothing.
            if (browseWindow.ShowDialog() == true)
            {
                // Update the ObjectExpressionParameter
                var objectExpressionParameters = Parameter.GetObjectExpressionParameters(browseWindow.ViewModel.Parameters);
                propertyValue.Value = objectExpressionParameters;

                // Update InternalArguments!
                UpdateInternalArguments(activityModelItem, propertyValue.ParentProperty.PropertyName, objectExpressionParameters);
                if (parametersEditorArgumentsAttribute.AfterPopertyUpdated != null)
                {
                    parametersEditorArgumentsAttribute.AfterPopertyUpdated(activityModelItem, propertyValue);
                }
            }

            // The view model reference is cleared on the window whether or not the dialog was
            // accepted.
            browseWindow.ViewModel = null;
        }

        private static ParametersEditorWindow CreateBrowseWindow(ModelProperty modelProperty, PropertyValue propertyValue, ModelItem activityModelItem, ParametersState initialState, bool isReadOnly, ParametersEditorArgumentsAttribute parametersEditorArgumentsAttribute)
        {
            // Every permission and provider comes from the property's editor attribute, together
            // with the read-only flag and initial state chosen in ShowDialog.
            var parametersViewModel = new ParametersViewModel(modelProperty)
            {
                ActivityModelItem = activityModelItem,
                IsReadOnly = isReadOnly,
                InitialState = initialState,
                AllowAdd = parametersEditorArgumentsAttribute.AllowAdd,
                AllowRemove = parametersEditorArgumentsAttribute.AllowRemove,
                NamesProvider = parametersEditorArgumentsAttribute.NamesProvider,
                ParameterTypesProvider = parametersEditorArgumentsAttribute.ParameterTypesProvider,
                AllowEditName = parametersEditorArgumentsAttribute.AllowEditName,
                AllowEditType = parametersEditorArgumentsAttribute.AllowEditType,
            };

            // A title is applied only when the attribute sets a non-empty one; otherwise the view
            // model keeps its own.
            if (!string.IsNullOrEmpty(parametersEditorArgumentsAttribute.WindowTitle))
            {
                parametersViewModel.WindowTitle = parametersEditorArgumentsAttribute.WindowTitle;
            }

            // The attribute's names provider is repointed at the current activity each time a
            // window is built.
            parametersViewModel.NamesProvider.ActivityModelItem = activityModelItem;
            var parametersEditor = new ParametersEditorWindow(parametersViewModel);

            // Initial state
            var objectExpressionParameters = propertyValue.Value as List<ObjectExpressionParameter>;
            // A current value that is not a List<ObjectExpressionParameter> arrives here as null.
            Parameter.PopulateParameters(parametersViewModel.Parameters, objectExpressionParameters, parametersViewModel);

            return parametersEditor;
        }

        private static void UpdateInternalArguments(ModelItem activityModelItem, string propertyName, IList<ObjectExpressionParameter> newValue)
        {
            ModelProperty internalArguments = activityModelItem.Properties["InternalArguments"];
            // This check runs before the empty-list test, so an activity without an
            // InternalArguments dictionary throws even when there are no parameters.
            if (internalArguments == null || internalArguments.Dictionary == null)
            {
                throw new System.Exception("The edited activity does not have 'InternalArguments' property of the IDictionary<string, InArgument> type");
            }

            // Keys are prefixed with the property name, so property "Parameters" and parameter
            // "Id" give the key "Parameters_Id".
            var baseName = string.Format("{0}_", propertyName);
            var processor = new InternalArgumentProcessor(null, activityModelItem, baseName);

            // A null or empty list adds no entries.
            if (newValue == null || newValue.Count <= 0)
            {
                return;
            }

            var manager = new WorkflowModelManager();
            foreach (var parameter in newValue)
            {
                if (parameter.ObjectReference != null)
                {
                    var objectReferenceIndex = 0;
                    // Each object reference is handled under its own numbered prefix. Parameter
                    // "Id" with two references gives the prefixes "Parameters_Id_0_" and
                    // "Parameters_Id_1_".
                    foreach (var objectReference in parameter.ObjectReference)
                    {
                        processor.Process(string.Format("{0}{1}_{2}_", baseName, parameter.Name, objectReferenceIndex), objectReference);
                        objectReferenceIndex++;
                    }
                }
                else
                {
                    // A parameter without object references gets one InArgument built from its
                    // variable name and type, stored under "<prefix><name>".
                    var inArgument = manager.GetInArgumentInstanceByVariable(parameter.VariableName, parameter.VariableType);
                    internalArguments.Dictionary.Add(string.Format("{0}{1}", baseName, parameter.Name), inArgument);
                }
            }
        }
    }
}
