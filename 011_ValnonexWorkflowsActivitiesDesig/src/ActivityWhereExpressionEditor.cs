/*
 * Opens a modal editor for a where-expression property of a workflow activity and writes the
 * result back into the activity model. ShowDialog prepares the editor arguments and builds the
 * window and its view model through CreateBrowseWindow. When the dialog is accepted, it assigns
 * the new ObjectExpression to the property and then calls UpdateInternalArguments. That last step
 * rewrites the activity's InternalArguments dictionary so it holds one InArgument per expression
 * parameter, keyed by the expression's ParametersPrefix followed by the parameter name. The old
 * property value has to be read before the assignment, because its prefix selects the dictionary
 * entries to drop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Windows;

using Valnonex.Workflows.Activities;
using Valnonex.Workflows.Activities.Common.Data.ManageObjects;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.WhereExpression;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.WhereExpression;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Contracts.Platform.Schema.DataContracts;

namespace Valnonex.Workflows.Activities.Design
{
    public class ActivityWhereExpressionEditor : BaseDialogPropertyValueEditor
    {
        public override string EditToolTip => Resources.EditObjectAttributeToolTip;

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            bool isArray = PrepareIncomingData<WhereExpressionEditorArgumentsAttribute>(propertyValue, out WhereExpressionEditorArgumentsAttribute arguments, out ModelItem activityModelItem);

            // An inactive editor only shows a message and returns, leaving the property and
            // InternalArguments unchanged.
            if (arguments != null &&
                arguments.IsInactive)
            {
                ShowInActiveMessage(arguments);
                return;
            }

            // The mandatory flag is set on the prepared arguments before the new instance below is
            // constructed from them, so that instance is built from arguments that already carry
            // it.
            arguments.IsMandatory = IsAttributeUsed<RequiredArgumentAttribute>(activityModelItem, propertyValue.ParentProperty.PropertyName);

            WhereExpressionEditorArgumentsAttribute normalizedArguments = new WhereExpressionEditorArgumentsAttribute(arguments);

            WhereExpressionEditor editor = CreateBrowseWindow(propertyValue, normalizedArguments,
                                                              activityModelItem, isArray, IsReadOnly);

            editor.Title = Resources.WhereExpressionEditorTitle;
            SetOwnerWindow(activityModelItem, editor);
            // ShowDialog returns a nullable bool and only true commits, so a cancelled or closed
            // dialog (false or null) changes neither the property nor InternalArguments.
            if (editor.ShowDialog() == true)
            {
                // Captured before the assignment below because UpdateInternalArguments needs the
                // previous expression's prefix to remove its entries.
                object oldValue = propertyValue.Value;

                var setValue = editor.ViewModel.ObjectExpression;
                propertyValue.Value = setValue;

                UpdateInternalArguments(activityModelItem, propertyValue.ParentProperty.PropertyName, oldValue, setValue);
            }

            // Runs whether or not the dialog was accepted, detaching the view model from the
            // window after the result has been read.
            editor.ViewModel = null;
        }

        private static WhereExpressionEditor CreateBrowseWindow(PropertyValue propertyValue,
                                                                WhereExpressionEditorArgumentsAttribute arguments,
                                                                ModelItem activityModelItem,
                                                                bool isArray, bool isReadOnly)
        {
            var viewModel = new WhereExpressionViewModel()
            {
                ActivityModelItem = activityModelItem,
                DataDefinition = new SchemaEntryDescriptor()
            };

            // The DataDefinition descriptor is filled from the BaseCI of the arguments; any
            // SchemaObjectType other than DataDefinition is mapped to SchemaType.DataRelation.
            viewModel.DataDefinition.Id = arguments.BaseCI.ObjectId;
            viewModel.DataDefinition.Name = arguments.BaseCI.SchemaObjectName;
            if (arguments.BaseCI.SchemaObjectType == SchemaObjectType.DataDefinition)
                viewModel.DataDefinition.SchemaType = Valnonex.Contracts.Platform.Schema.DataContracts.SchemaType.DataDefinition;
            else
                viewModel.DataDefinition.SchemaType = Valnonex.Contracts.Platform.Schema.DataContracts.SchemaType.DataRelation;

            WhereExpressionEditor browseWindow = new WhereExpressionEditor(viewModel);
            // Only an existing ObjectExpression is preloaded into the view model; a null value or
            // a value of any other type leaves the view model with its default expression.
            if (propertyValue.Value != null)
            {
                object value = propertyValue.Value;
                if (value is ObjectExpression)
                {
                    var pickupObjectReference = value as ObjectExpression;
                    if (pickupObjectReference != null)
                    {
                        viewModel.ObjectExpression = pickupObjectReference;
                    }
                }
            }

            return browseWindow;
        }

        private static void UpdateInternalArguments(ModelItem activityModelItem, string propertyName, object oldValue, ObjectExpression newValue)
        {
            ModelProperty internalArgumentsProperty = activityModelItem.Properties["InternalArguments"];
            if (internalArgumentsProperty == null || internalArgumentsProperty.Dictionary == null)
            {
                throw new Exception("The edited activity does not have 'InternalArguments' property of the IDictionary<string, InArgument> type");
            }

            ObjectExpression oldExpression = oldValue as ObjectExpression;
            if(oldExpression != null)
            {
                // Keys are collected into a list first and removed afterwards, so the dictionary
                // is not changed while its Keys are being enumerated. Every key starting with the
                // old prefix goes, even if the new expression reuses that prefix; the matching
                // entries are then re-added below.
                var keys = internalArgumentsProperty.Dictionary.Keys
                                                                .Select(item => item.ToString())
                                                                .Where(item => item.StartsWith(oldExpression.ParametersPrefix))
                                                                .ToList();
                keys.ForEach(item => internalArgumentsProperty.Dictionary.Remove(item));
            }

            if (newValue == null)
            {
                return;
            }

            // A new expression without a prefix gets one derived from the property name: for a
            // property named Filter the prefix is Filter_WhereExpression, and a parameter named
            // Status then maps to the key Filter_WhereExpressionStatus.
            if (String.IsNullOrEmpty(newValue.ParametersPrefix))
                newValue.ParametersPrefix = $"{propertyName}_WhereExpression";

            if (newValue.Parameters == null)
                return;

            // The manager is created only when at least one parameter needs an argument.
            if (newValue.Parameters.Count > 0)
            {
                var _workflowModelManager = new WorkflowModelManager();

                foreach (ObjectExpressionParameter parameter in newValue.Parameters)
                {
                    // A key that is already present is kept rather than overwritten, so a
                    // parameter name repeated within one expression yields a single entry tied to
                    // the first such parameter.
                    if (internalArgumentsProperty.Dictionary.ContainsKey(string.Format("{0}{1}",
                                                                  newValue.ParametersPrefix,
                                                                  parameter.Name)))
                    {
                        continue;
                    }

                    // The InArgument is obtained from WorkflowModelManager, given the parameter's
                    // variable name and variable type.
                    InArgument newArgument = _workflowModelManager.GetInArgumentInstanceByVariable(parameter.VariableName, parameter.VariableType);

                    internalArgumentsProperty.Dictionary.Add(string.Format("{0}{1}",
                                                                  newValue.ParametersPrefix,
                                                                  parameter.Name),
                                                   newArgument);
                }
            }
        }
    }
}
