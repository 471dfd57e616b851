/*
 * Configures how the AddJournalEntry activity's properties are edited in the workflow designer,
 * and keeps its Parameters list in step with the journal templates of the chosen entry type.
 * Picking an entry type asks before existing parameters are discarded. ActualizeParameters then
 * queries the data service for that type's header, body and portal body templates, pulls
 * placeholder names out of them and stores one parameter per name. ParametersState records where
 * the list came from: PickupSelected after a rebuild that found names, NoneAvailable when no entry
 * type is set or no names were found, and Manual after the user saves from the parameters editor.
 * Before that editor opens, a Manual list is compared with the current templates, and the user can
 * either rebuild it or view it read-only.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters;
using Valnonex.Workflows.Activities.Design.ArgumentLookups;
using Valnonex.Workflows.Activities.Design.Properties;
using System.Windows;
using Valnonex.Workflows.Activities.Design.Services;
using Valnonex.Contracts.Platform.Data;
using System.Text.RegularExpressions;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    /// <summary>
    /// Apart from RegisterMetadata, every member is static, and the helpers act only on the
    /// ModelItem passed to them.
    /// </summary>
    public class AddJournalEntryMetaData : ActivityMetadata<AddJournalEntry>
    {
        /// <summary>
        /// Attaches an editor and its arguments to each of Object, EntryType, Creator, Comments and
        /// Parameters. The EntryType and Parameters callbacks are where the confirmation and
        /// rebuild logic below is wired in.
        /// </summary>
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // set object editor as editor for property
            builder.AddCustomAttributes(Activity, "Object", new EditorAttribute(
                typeof(ObjectReferenceEditor),
                typeof(PropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null,
                    new List<SchemaObjectDescriptor>()
                    {
                        new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.ConfigurationItem, string.Empty)
                    },
                    false, false, false, true, true,
                    string.Empty,
                    false, true, null, true));

            // set pickup editor as editor for property
            builder.AddCustomAttributes(Activity, "EntryType", new EditorAttribute(
                typeof(PickupValueEditor),
                typeof(DialogPropertyValueEditor)),
                new PickupEditorArgumentsAttribute
                {
                    AllowStatic = true,
                    AllowVariable = false,
                    AllowExpression = false,
                    MultiSelect = false,
                    PickupClassName = StaticPickupList.SPSJournalEntryPickupType,
                    ValueColumnName = "Value",
                    DisplayStringColumnName = "DisplayString",

                    // ask for confirm, if Parameters is set to certain value
                    PropertyValueChangingHandler = (propertyName, modelItem, newValue, oldValue) =>
                    {
                        // Re-selecting the value that is already set returns false, so it counts
                        // as no change.
                        if (Equals(newValue, oldValue))
                            return false;

                        // The prompt appears only when Parameters already holds a value. An empty
                        // Parameters property is accepted without asking, and answering No returns
                        // false.
                        var IsConfirmed = IsPropertyNull(modelItem, AddJournalEntry.PropertyName_Parameters)
                            || MessageBox.Show(Resources.ChangeJournalEntryTypeMessageClearing, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes;

                        return IsConfirmed;
                    },

                    // Actualize parameters based on selection
                    PropertyValueChangedHandler = (propertyName, modelItem, newValue, oldValue, isSelectionChanged) => ActualizeParameters(modelItem)
                });

            // set object editor as editor for property
            builder.AddCustomAttributes(Activity, "Creator", new EditorAttribute(
                typeof(ObjectReferenceEditor),
                typeof(PropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null,
                    new List<SchemaObjectDescriptor>()
                    {
                        new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, "SPSUserClassBase")
                    },
                    false, false, true, true, true,
                    string.Empty,
                    false, true, null, true));

            // set multiline textbox editor as editor for property
            builder.AddCustomAttributes(Activity, "Comments", new EditorAttribute(
                typeof(LocalizableTextEditor),
                typeof(DialogPropertyValueEditor)),
                new LocalizationTextEditorArgumentsAttribute
                {
                    IsLocalizable = false,
                    IsMultiline = true,
                    IsHtml = true
                });

            // set parameters editor as editor for property
            builder.AddCustomAttributes(Activity, "Parameters", new EditorAttribute(
                    typeof(ParametersEditor), typeof(DialogPropertyValueEditor)),
                    new ParametersEditorArgumentsAttribute
                    {
                        ParameterTypesProvider = new JournalParametersProvider(),
                        AllowEditType = true,
                        BeforeCreateEditorWindow = (activityModelItem, propertyValue, args) =>
                        {
                            // The state is read back through this property again after each step
                            // that can rewrite it.
                            var stateProperty = activityModelItem.Properties[AddJournalEntry.PropertyName_ParametersState];
                            var entryTypeProperty = activityModelItem.Properties[AddJournalEntry.PropertyName_EntryType];

                            args.InitialState = (ParametersState)stateProperty.Value.GetCurrentValue();

                            // Only a hand-edited list is checked against the templates. A
                            // PickupSelected list was built from them and goes straight to the
                            // editor.
                            if (args.InitialState == ParametersState.Manual)
                            {
                                // If the list differs from the templates and the user declines the
                                // rebuild, the editor is marked read-only, so the stale list can
                                // be viewed but not edited.
                                if (!PropertyValueOpening(activityModelItem, propertyValue.Value))
                                    args.OverridenIsReadOnly = true;

                                // parameters could be modified in result of PropertyValueOpening, so reload state value
                                args.InitialState = (ParametersState)stateProperty.Value.GetCurrentValue();
                            }

                            // setup parameters, if none are available yet
                            if (!args.OverridenIsReadOnly && args.InitialState == ParametersState.NoneAvailable)
                            {
                                // This runs for NoneAvailable unless the editor was made
                                // read-only. It gives an entry type chosen since the last rebuild
                                // another chance to produce parameters.
                                ActualizeParameters(activityModelItem);

                                args.InitialState = (ParametersState)stateProperty.Value.GetCurrentValue();
                            }

                            // There are still no parameters, so the user is told whether an entry
                            // type is missing or it yields no parameters. Returning false stops
                            // the editor window from being created.
                            if (args.InitialState == ParametersState.NoneAvailable)
                            {
                                var message = entryTypeProperty.Value == null ?
                                    Resources.EntryTypeRequired : Resources.ParametersNotAvailable;

                                MessageBox.Show(message);

                                return false;
                            }

                            return true;
                        },

                        AfterPopertyUpdated = (activityModelItem, propertyValue) =>
                        {
                            // Every save from the parameters editor marks the list Manual, so the
                            // next opening compares it with the templates first.
                            var stateProperty = activityModelItem.Properties[AddJournalEntry.PropertyName_ParametersState];
                            stateProperty.SetValue(ParametersState.Manual);
                        }
                    });
        }

        /// <summary>
        /// Returns false only when the stored list differs from the template placeholders and the
        /// user refuses the rebuild. Answering Yes rebuilds the list through ActualizeParameters
        /// and returns true; an unchanged list also returns true.
        /// </summary>
        private static bool PropertyValueOpening(ModelItem modelItem, object value)
        {
            //Notify user that parameters editor will actualize parameters set
            var isChanged = IsParametersChanged(modelItem, value);

            if (isChanged)
            {
                // Seek for user confirmation to clear items
                var messageBoxResult = MessageBox.Show(Resources.JournalParamsChangedConfirmation, string.Empty, MessageBoxButton.YesNo);

                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    // Clear parameters and rebuild them from the templates
                    ActualizeParameters(modelItem);

                    return true;
                }

                // user rejected set up, don't open editor
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds Parameters from scratch. The old list is always discarded first, then one
        /// ObjectExpressionParameter is stored for each placeholder name of the selected entry
        /// type, in the order GetParameterNames returns them.
        /// </summary>
        private static void ActualizeParameters(ModelItem modelItem)
        {
            var entryTypeProperty = modelItem.Properties[AddJournalEntry.PropertyName_EntryType];
            var parameterProperty = modelItem.Properties[AddJournalEntry.PropertyName_Parameters];
            var stateProperty = modelItem.Properties[AddJournalEntry.PropertyName_ParametersState];

            // clear all items
            parameterProperty.SetValue(null);

            // EntryType holds a StaticPickupReference whose Value is cast to int to select the
            // pickup row. With no entry type, the state becomes NoneAvailable.
            var currentEntryType = (StaticPickupReference)entryTypeProperty.Value?.GetCurrentValue();

            if (currentEntryType != null)
            {
                //loading templates for selected entry type
                var journalTemplatesResult = GetParametersList((int)currentEntryType.Value);

                // When the query fails, the method returns with Parameters cleared but
                // ParametersState left as it was.
                if (!journalTemplatesResult.IsValid)
                    return;

                var parameterNames = GetParameterNames(journalTemplatesResult.Result);

                // GetParameterNames returns null when there is no template row and an empty array
                // when the templates have no placeholders. Both cases count as having no
                // parameters.
                var hasParameters = parameterNames != null && parameterNames.Any();

                if (hasParameters)
                {
                    // The state is set before the list is written, and each new parameter carries
                    // only its Name.
                    stateProperty.SetValue(ParametersState.PickupSelected);

                    //create a parameter for each found name
                    var parameterList = new List<ObjectExpressionParameter>();

                    foreach (var paramName in parameterNames)
                    {
                        parameterList.Add(new ObjectExpressionParameter
                        {
                            Name = paramName
                        });
                    }

                    //setup property in object model
                    parameterProperty.SetValue(parameterList);
                }
                else
                {
                    stateProperty.SetValue(ParametersState.NoneAvailable);
                }
            }
            else
            {
                stateProperty.SetValue(ParametersState.NoneAvailable);
            }
        }

        /// <summary>
        /// Check if the state of parameters list has been changed.
        /// </summary>
        private static bool IsParametersChanged(ModelItem modelItem, object value)
        {
            // The raw Parameters value is expected to be a List<ObjectExpressionParameter> or
            // null; null counts as zero parameters.
            var parameters = (List<ObjectExpressionParameter>)value;

            var entryTypeProperty = modelItem.Properties[AddJournalEntry.PropertyName_EntryType];

            var currentEntryType = (StaticPickupReference)entryTypeProperty.Value?.GetCurrentValue();

            var journalTemplatesResult = GetParametersList((int)currentEntryType.Value);

            // A failed template query is shown to the user and treated as unchanged, so
            // PropertyValueOpening lets the editor open on the existing list.
            if (!journalTemplatesResult.IsValid)
            {
                MessageBox.Show(journalTemplatesResult.ErrorMessage);
                return false;
            }

            var proposedParameters = GetParameterNames(journalTemplatesResult.Result);

            // Both sides are sorted by lower-cased name, so the check ignores order and case.
            // Example: stored [Priority, owner] against placeholders {owner} and {priority} both
            // sort to owner, priority; the counts match and the result is false.
            proposedParameters = proposedParameters?.OrderBy(item => item.ToLower()).ToArray();

            var parametersCount = parameters == null ? 0 : parameters.Count;

            var proposedCount = proposedParameters == null ? 0 : proposedParameters.Length;

            // Different counts mean changed. Equal counts of zero mean unchanged and skip the
            // element comparison.
            if (parametersCount != proposedCount)
                return true;

            if (parametersCount == 0)
                return false;

            var orderedParameters = parameters.OrderBy(item => item.Name.ToLower()).ToList();

            for (var i = 0; i < parametersCount; ++i)
            {
                var parameter = orderedParameters[i];
                var proposed = proposedParameters[i];

                // The sorted lists are compared position by position, and the first name that
                // differs, ignoring case, reports a change.
                if (!parameter.Name.Equals(proposed, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the journal templates of the specified entry type
        /// </summary>
        private static ServiceResult<JsonDataRow[]> GetParametersList(int entryType)
        {
            // Requests the pickup rows whose Value equals entryType, asking only for the three
            // template columns.
            return DataServiceClient.GetFragmentList(
                    dataDefinition: StaticPickupList.SPSJournalEntryPickupType,
                    where: $@"Value = {entryType}",
                    columns: "HeaderTemplate, BodyTemplate, PortalBodyTemplate",
                    start: 0,
                    count: -1,
                    orderBy: null);
        }

        /// <summary>
        /// Extracts parameter names from specified data using Regex
        /// </summary>
        private static string[] GetParameterNames(JsonDataRow[] data)
        {
            // When no row matches, the method returns null rather than an empty array. If several
            // rows match, only the first is read.
            if (data == null || data.Length == 0)
                return null;

            var parameters = new List<string>();

            // A template column that is null is skipped, so a type with only a body template still
            // yields its names.
            if (!data[0].Row.IsNull("HeaderTemplate"))
                parameters.Add(((string)data[0].Row["HeaderTemplate"]));
            if (!data[0].Row.IsNull("BodyTemplate"))
                parameters.Add((string)data[0].Row["BodyTemplate"]);
            if (!data[0].Row.IsNull("PortalBodyTemplate"))
                parameters.Add((string)data[0].Row["PortalBodyTemplate"]);

            var parametersList = new List<string>();

            foreach (var param in parameters)
            {
                // Captures the word characters between braces. Example: 'Dear {customerName}, see
                // {ticket_no}' yields customerName and ticket_no; braces around spaces or
                // punctuation do not match.
                Regex rgx = new Regex(@"\{([\w_]+)\}", RegexOptions.Multiline);
                var matches = rgx.Matches(param);

                foreach (Match match in matches)
                {
                    parametersList.Add(match.Groups[1].Value);
                }
            }

            // The three listed names are removed, and names repeated across templates are kept
            // once. Both steps compare case-sensitively, so 'ObjectId' would still be kept.
            return parametersList.Except(new[] { "journalCreator", "journalComments", "ObjectID" }).Distinct().ToArray();
        }
    }
}
