/*
 * Configures the designer for ExecuteGdieSequence, whose Parameters list must match the parameters
 * stored for the chosen Sequence. Choosing a Sequence triggers ActualizeParameters, which clears
 * Parameters and rebuilds it from a data-service query, recording the outcome in ParametersState.
 * Before the parameters dialog opens, the stored list is compared with the service data through
 * IsParametersChanged. The user may then refresh, or view read-only. After a save,
 * AfterPopertyUpdated marks the state Ok. Service parameter type codes are turned into CLR types
 * by GetParameterType.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Valnonex.Contracts.Platform.Data;
using Valnonex.Data.Asql;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class ExecuteGdieSequenceMetadata : ActivityMetadata<ExecuteGdieSequence>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Result and ResultDescription are each bound to output workflow variables.
            builder.AddCustomAttributes(Activity, "Result",
                new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out)
                );
            builder.AddCustomAttributes(Activity, "ResultDescription",
                new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out)
                );

            // Sequence is a single static pick limited to the GDIEImportType configuration item;
            // dynamic and variable forms are disabled.
            builder.AddCustomAttributes(Activity, "Sequence",
                new EditorAttribute(typeof(ObjectReferenceEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute
                {
                    TargetCIs = new List<SchemaObjectDescriptor> { new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.ConfigurationItem, "GDIEImportType") },
                    MultiSelect = false,
                    AllowStatic = true,
                    AllowDynamic = false,
                    AllowVariable = false,
                    PropertyValueChangingHandler = (propertyName, modelItem, newValue, oldValue) =>
                    {
                        // Same value again: change refused and parameters left intact.
                        if (Equals(newValue, oldValue))
                            return false;

                        // The dialog appears only when IsPropertyNull is not true for Parameters,
                        // and only Yes accepts the new sequence.
                        return IsPropertyNull(modelItem, "Parameters") ||
                                MessageBox.Show(Resources.ChangeGDISequenceMessageClearing, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                    },
                    PropertyValueChangedHandler = (propertyName, modelItem, newValue, oldValue, isSelectionChanged) =>
                    {
                        // Any accepted sequence change rebuilds Parameters from scratch,
                        // discarding edited expressions.
                        ActualizeParameters(modelItem);
                    }
                });
            
            builder.AddCustomAttributes(Activity, "Parameters",
                new EditorAttribute(typeof(ParametersEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new ParametersEditorArgumentsAttribute
                {
                    BeforeCreateEditorWindow = (activityModelItem, propertyValue, args) =>
                    {
                        var parametersStateProperty = activityModelItem.Properties["ParametersState"];
                        var sequenceProperty = activityModelItem.Properties["Sequence"];

                        // ParametersState must already hold a value here, because the unboxing
                        // cast cannot take null.
                        args.InitialState = (ParametersState)parametersStateProperty.Value.GetCurrentValue();
                        if (args.InitialState == ParametersState.Ok)
                        {
                            // Only an Ok state is checked against the service. A No answer to the
                            // refresh prompt leaves the stored list shown read-only.
                            var res = PropertyValueOpening(activityModelItem, propertyValue.Value);
                            if (!res)
                            {
                                args.OverridenIsReadOnly = true;
                            }
                            // State is re-read because PropertyValueOpening may have run
                            // ActualizeParameters and changed it.
                            args.InitialState = (ParametersState)parametersStateProperty.Value.GetCurrentValue();
                        }
                        // A read-only view does not try a refresh; otherwise a missing list gets
                        // one attempt at rebuilding.
                        if (!args.OverridenIsReadOnly && args.InitialState == ParametersState.ParametersNotAvailable)
                        {
                            ActualizeParameters(activityModelItem);
                            args.InitialState = (ParametersState)parametersStateProperty.Value.GetCurrentValue();
                        }

                        if (args.InitialState == ParametersState.ParametersNotAvailable)
                        {
                            // The message distinguishes a missing sequence from a sequence whose
                            // parameters could not be obtained.
                            var message = sequenceProperty.Value == null
                                ? Resources.GDISequenceRequired
                                : Resources.ParametersNotAvailable;
                            MessageBox.Show(message);
                            return false;
                        }

                        return true;
                    },
                    AfterPopertyUpdated = (activityModelItem, propertyValue) =>
                    {
                        // A saved edit marks the parameters as confirmed, so the next opening
                        // compares them with the service again.
                        var parametersStateProperty = activityModelItem.Properties["ParametersState"];
                        parametersStateProperty.SetValue(ParametersState.Ok);
                    },
                    ParameterTypesProvider = new DataTypesParametersProvider()
                });
        }

        /// <summary>
        /// Returns false only when the stored parameters differ from the service and the user
        /// declines to refresh. Accepting rebuilds the list before returning true.
        /// </summary>
        private static bool PropertyValueOpening(ModelItem modelItem, object value)
        {
            var parametersChanged = IsParametersChanged(modelItem, value);
            if (parametersChanged)
            {
                var result = MessageBox.Show(Resources.SequenceParamsChangedConfirmation, string.Empty, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    ActualizeParameters(modelItem);
                    return true;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Resets Parameters and derives ParametersState from the current Sequence. No sequence or
        /// no rows gives ParametersNotAvailable. Rows give FragmentsAreDifferentFromInternals with
        /// one expression parameter per row. A failed query leaves Parameters null and the state
        /// untouched.
        /// </summary>
        private static void ActualizeParameters(ModelItem modelItem)
        {
            var sequenceProperty = modelItem.Properties["Sequence"];
            var parametersProperty = modelItem.Properties["Parameters"];
            var parametersStateProperty = modelItem.Properties["ParametersState"];

            // Cleared first, so every exit path below leaves no stale parameters from a previous
            // sequence.
            parametersProperty.SetValue(null);

            var sequenceStaticReference = sequenceProperty.Value == null ? null : (StaticObjectReference)sequenceProperty.Value.GetCurrentValue();
            if (sequenceStaticReference != null)
            {
                var parameterList = GetParametersList(sequenceStaticReference.Id);
                if (!parameterList.IsValid)
                {
                    return;
                }
                    
                var actualParams = ((parameterList.Result != null)) && (parameterList.Result.Any());
                if (actualParams)
                {
                    parametersStateProperty.SetValue(ParametersState.FragmentsAreDifferentFromInternals);

                    var objects = new List<ObjectExpressionParameter>();
                    // Each row supplies Name and an integer Type code. An unknown code throws from
                    // GetParameterType and stops the rebuild part-way.
                    foreach (JsonDataRow row in parameterList.Result)
                    {
                        objects.Add(new ObjectExpressionParameter
                        {
                            Name = (string)row.Row["Name"],
                            VariableType = GetParameterType((int)row.Row["Type"]),
                            IsExpression = true
                        });
                    }
                    // The list is assigned only after all rows convert.
                    parametersProperty.SetValue(objects);
                }
                else
                {
                    parametersStateProperty.SetValue(ParametersState.ParametersNotAvailable);
                }
            }
            else
            {
                parametersStateProperty.SetValue(ParametersState.ParametersNotAvailable);
            }
        }

        /// <summary>
        /// Returns true when the stored list differs from the service list in count, or in name or
        /// type at any position. A failed query shows the error and returns false, so it counts as
        /// unchanged.
        /// </summary>
        private static bool IsParametersChanged(ModelItem modelItem, object value)
        {
            // value is the current Parameters value; null is treated as zero parameters.
            var objExpParams = (List<ObjectExpressionParameter>)value;

            var sequenceProperty = modelItem.Properties["Sequence"];
            var sequenceStaticReference = sequenceProperty.Value == null ? null : (StaticObjectReference)sequenceProperty.Value.GetCurrentValue();
            var parameterList = GetParametersList(sequenceStaticReference.Id);
            if (!parameterList.IsValid)
            {
                System.Windows.MessageBox.Show(parameterList.ErrorMessage);
                return false;
            }

            var paramsCountInSequence = objExpParams == null ? 0 : objExpParams.Count;
            var paramsCountInDb = parameterList.Result == null ? 0 : parameterList.Result.Length;

            // Example: 2 stored against 3 from the service returns true at once. Zero against zero
            // returns false without comparing.
            if (paramsCountInSequence != paramsCountInDb)
                return true;
            if (paramsCountInSequence == 0)
                return false;

            // The stored list is sorted by lower-cased name so positions line up with the service
            // rows, which are requested in ascending Name order.
            var sortedObjectExpressionParameters = objExpParams.OrderBy(item => item.Name.ToLower()).ToList();
            for (int i = 0; i < paramsCountInSequence; i++)
            {
                var objectExpressionParameter = sortedObjectExpressionParameters[i];
                var paramInDb = parameterList.Result[i];
                // Example: stored [b, A] sorts to [A, b]. It matches service rows [a, b] because
                // names are compared case-insensitively, and then types are compared at each
                // position.
                if (!objectExpressionParameter.Name.Equals((string)paramInDb.Row["Name"], StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
                if (objectExpressionParameter.VariableType != GetParameterType((int)paramInDb.Row["Type"]))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Queries the SPSScriptDefinitionClassParameter fragment for rows whose
        /// Expression-ObjectID equals the sequence id. It returns only Name and Type, sorted by
        /// Name ascending, which IsParametersChanged depends on.
        /// </summary>
        private static ServiceResult<JsonDataRow[]> GetParametersList(Guid sequenceId)
        {
            var result = DataServiceClient.GetFragmentList("SPSScriptDefinitionClassParameter",
                    string.Format("[Expression-ObjectID] = '{0}'", sequenceId), "Name, Type", 0, -1, "Name, ASC");
            return result;
        }


        /// <summary>
        /// Maps a stored type code to a CLR type. Codes 5 and 6 both yield string, and any code
        /// outside 1–7 throws.
        /// </summary>
        private static Type GetParameterType(int typePickupValue)
        {
            switch (typePickupValue)
            {
                case 1: return typeof(DateTime);
                case 2: return typeof(float);
                case 3: return typeof(int);
                case 4: return typeof(Guid);
                case 5: return typeof(string);
                case 6: return typeof(string);
                case 7: return typeof(bool);
                default:
                    throw new Exception(String.Format("Unsupported parameter type. Value = {0}", typePickupValue));
            }
        }
    }
}
