/*
 * Edits a data-retrieval activity in the workflow designer through a modal dialog. It reads the
 * activity's schema object name, where expression and existing output references from the model
 * item, builds a view model and window from them, and shows that window. Only an accepted dialog
 * writes anything back: the chosen definition name, the rebuilt Outputs and
 * ObjectAttributeReferences collections, the edited where expression, and InternalArguments
 * entries for its parameters. The shared WorkflowModelManager turns variable names and types into
 * the out and in arguments that bind to workflow variables.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Linq;
using System.Windows;

using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Common.Managers;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters;

namespace Valnonex.Workflows.Activities.Design
{
    public class GetDataEditor : BaseDialogPropertyValueEditor
    {
        #region Fields

        /// <summary>
        /// Shared by ShowDialog and RecreateObjectExpression, so output and where-parameter
        /// arguments are both built from variable name and type in the same way.
        /// </summary>
        private readonly WorkflowModelManager _workflowModelManager = new WorkflowModelManager();

        #endregion

        #region Constructors and Destructors

        public GetDataEditor()
        {
            // The template is looked up by key in the shared argument-editor resources; if the
            // entry is missing or is not a DataTemplate, the as-cast leaves InlineEditorTemplate
            // null.
            InlineEditorTemplate =
                ArgumentEditorResources.GetResources()["GetDataEditorInlineTemplate"] as DataTemplate;
        }

        #endregion

        #region Methods

        public override void ShowDialog(System.Activities.Presentation.PropertyEditing.PropertyValue propertyValue, IInputElement commandSource)
        {
            // Resolves the activity behind the property-grid entry and hands it to the ModelItem
            // overload, which callers holding a model item can also call directly.
            var activityModelItem = GetModelItem(propertyValue);
            ShowDialog(activityModelItem);
        }

        public void ShowDialog(ModelItem activityModelItem)
        {
            var modelProperty = activityModelItem.Properties["SchemaObjectName"];
            var whereExpressionModelProperty = activityModelItem.Properties["WhereExpression"];

            // A missing value becomes an empty string, which the call below turns into null, so
            // CreateEditWindow matches no definition.
            var schemaObjectName = modelProperty.Value == null ? string.Empty : (string)modelProperty.Value.GetCurrentValue();
            // WhereExpression is dereferenced without a null check, so the activity must already
            // hold an ObjectExpression there.
            var whereExpression = (ObjectExpression)whereExpressionModelProperty.Value.GetCurrentValue();

            var editor = CreateEditWindow(
                string.IsNullOrEmpty(schemaObjectName) ? null : schemaObjectName,
                whereExpression,
                activityModelItem,
                IsReadOnly);

            SetOwnerWindow(activityModelItem, editor);

            // ShowDialog returns bool?; GetValueOrDefault treats a null result like false, so only
            // an explicit true commits the edits.
            var result = editor.ShowDialog();

            if (result.GetValueOrDefault())
            {
                modelProperty.SetValue(editor.ViewModel.DataDefinition == null ? null : editor.ViewModel.DataDefinition.Name);

                var outputsProperty = activityModelItem.Properties["Outputs"];
                // Outputs and ObjectAttributeReferences are cleared and refilled in the same loop,
                // so each output is keyed by its reference's Expression and the two stay in the
                // same order.
                outputsProperty.Dictionary.Clear();

                var objectAttributeReferencesProperty = activityModelItem.Properties["ObjectAttributeReferences"];
                objectAttributeReferencesProperty.Collection.Clear();

                foreach (var outputItem in editor.ViewModel.OutputItems)
                {
                    // A ResultVariableName that CreateEditWindow cleared to null is passed on
                    // unchanged.
                    var outArgument = _workflowModelManager.GetOutArgumentInstanceForVariable(
                        outputItem.ObjectAttributeReference.ResultVariableName,
                        outputItem.ObjectAttributeReference.ResultType);

                    outputsProperty.Dictionary.Add(outputItem.ObjectAttributeReference.Expression, outArgument);
                    objectAttributeReferencesProperty.Collection.Add(outputItem.ObjectAttributeReference);
                }

                // Empties the old expression object's parameters before RecreateObjectExpression
                // swaps in the edited expression.
                whereExpression.Parameters.Clear();
                RecreateObjectExpression(editor, whereExpressionModelProperty, whereExpression, activityModelItem);
            }

            // Detaches the view model from the window whether the dialog was accepted or
            // cancelled.
            editor.ViewModel = null;
        }

        /// <summary>
        /// Keeps InternalArguments in step with the where expression. It removes every key starting
        /// with the old prefix, then adds one in-argument per parameter of the edited expression.
        /// For example, prefix "W_" with parameter "Id" gives key "W_Id". Keys without the prefix
        /// are left as they are.
        /// </summary>
        private void RecreateObjectExpression(ArgumentEditor.Data.GetDataEditor editor, ModelProperty whereExpressionModelProperty, ObjectExpression whereExpression, ModelItem activityModelItem)
        {
            var internalArgumentsProperty = activityModelItem.Properties["InternalArguments"];
            if (internalArgumentsProperty == null || internalArgumentsProperty.Dictionary == null)
            {
                throw new Exception(
                    "The edited activity does not have 'InternalArguments' property of the IDictionary<string, InArgument> type");
            }

            // Keys are copied into a list first, because removing entries while enumerating the
            // dictionary's Keys would break the enumeration.
            var argumentsToBeRemove =
                internalArgumentsProperty.Dictionary.Keys
                    .Select(item => item.ToString())
                    .Where(item => item.StartsWith(whereExpression.ParametersPrefix))
                    .ToList();

            argumentsToBeRemove.ForEach(item => internalArgumentsProperty.Dictionary.Remove(item));

            // Removal above used the old expression's prefix; the keys added below use the edited
            // expression's prefix.
            whereExpression = editor.ViewModel.WhereExpression.ObjectExpression;
            whereExpressionModelProperty.SetValue(whereExpression);

            foreach (var parameter in whereExpression.Parameters)
            {
                var argument = _workflowModelManager.GetInArgumentInstanceByVariable(parameter.VariableName, parameter.VariableType);
                internalArgumentsProperty.Dictionary.Add(string.Format("{0}{1}", whereExpression.ParametersPrefix, parameter.Name), argument);
            }
        }

        /// <summary>
        /// Builds the view model from the activity's current values. The definition is matched by
        /// name, ignoring case; SingleOrDefault throws if two definitions match.
        /// </summary>
        private ArgumentEditor.Data.GetDataEditor CreateEditWindow(string schemaObjectName, ObjectExpression whereExpression, ModelItem modelItem, bool isReadOnly)
        {
            var viewModel = new GetDataViewModel
                            {
                                ConfirmSchemaObjectChange = ConfirmSchemaObjectChange
                            };
            viewModel.DataDefinition =
                viewModel.DataDefinitions.SingleOrDefault(
                    a => a.Name.Equals(schemaObjectName, StringComparison.OrdinalIgnoreCase));
            // The template and the prefix are both copied, so the parameters added at the end
            // belong to the same prefix.
            viewModel.WhereExpression.Expression = whereExpression.ExpressionTemplate;
            viewModel.ModelItem = modelItem;
            viewModel.WhereExpression.ParametersPrefix = whereExpression.ParametersPrefix;
            viewModel.IsReadOnly = isReadOnly;

            var objectAttributeReferencesProperty = modelItem.Properties["ObjectAttributeReferences"];
            var variableManager = new WorkflowVariableManager(modelItem);

            // Existing outputs are cloned so that cancelling leaves the model untouched. Building
            // them dereferences DataDefinition, so outputs with no matching definition are not
            // loaded.
            if (viewModel.DataDefinition != null)
            foreach (var outputItem in objectAttributeReferencesProperty.Collection)
            {
                var objectAttributeReference = (ObjectAttributeReference)outputItem.GetCurrentValue();

                var outputItemVm = new OutputItem(
                    modelItem,
                    new SchemaObjectDescriptor(viewModel.DataDefinition.Id, SchemaObjectType.Object, viewModel.DataDefinition.Name))
                                   {
                                       ObjectAttributeReference = ObjectAttributeReferenceFactory.Clone(objectAttributeReference)
                                   };

                // If no out variable of the result type with that name is visible to the activity
                // any more, the name is cleared, leaving the output unassigned in the dialog.
                if (!variableManager.GetVariables(ArgumentDirection.Out, outputItemVm.ObjectAttributeReference.ResultType, false)
                    .ContainsKey(outputItemVm.ObjectAttributeReference.ResultVariableName))
                {
                    outputItemVm.ObjectAttributeReference.ResultVariableName = null;
                }

                viewModel.OutputItems.Add(outputItemVm);
            }

            // Where parameters are loaded even when no definition matched.
            foreach (var parameter in whereExpression.Parameters)
            {
                viewModel.WhereExpression.Parameters.Add(Parameter.CreateFromObjectExpressionParameter(parameter, viewModel.WhereExpression));
            }

            var editor = new ArgumentEditor.Data.GetDataEditor(viewModel);
            return editor;
        }

        /// <summary>
        /// Given to the view model as ConfirmSchemaObjectChange; it returns true only when the user
        /// answers Yes.
        /// </summary>
        private bool ConfirmSchemaObjectChange()
        {
            var result = MessageBox.Show(
                Properties.Resources.GetDataActivityDataDefinitionChangeConfirmation,
                string.Empty,
                MessageBoxButton.YesNo);

            return result == MessageBoxResult.Yes;
        }

        #endregion
    }
}
