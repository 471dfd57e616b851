/*
 * Configures the designer for CreateFragments around its DataDefinition property. A lookup editor
 * picks the data definition, and two handlers on it keep the dependent AddFragments and ObjectID
 * editors consistent. The changing handler may refuse the change after a confirmation dialog. The
 * changed handler clears dependent values and toggles their editors between active and inactive.
 * When a definition is chosen, it queries the schema metadata service to decide whether ObjectID
 * is required and which configuration items it may target, and may also set HasObjectId.
 * FragmentIDs gets an output variable editor.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Data.Asql;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentLookups;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class CreateFragmentsMetaData : ActivityMetadata<CreateFragments>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // DataDefinition is a mandatory lookup whose edits pass through the two handlers below
            // in order: changing, then changed.
            builder.AddCustomAttributes(Activity, "DataDefinition",
                new EditorAttribute(typeof (LookupEditor), typeof (System.Activities.Presentation.PropertyEditing.PropertyValueEditor)),
                new SchemaClassLookupEditorAttribute
                {
                    IsMandatory = true,
                    RequestOptions = DataDefinitionRequestOptions.Dialogs,
                    PropertyValueChangingHandler = (propertyName, modelItem, newValue, oldValue) =>
                    {
                        // Reselecting the same value is rejected, so no dialog appears and nothing
                        // downstream is cleared.
                        if (Equals(newValue, oldValue))
                            return false;

                        // && binds tighter than ||, so the dialog is shown only when
                        // IsPropertyNull is not true for both AddFragments and ObjectID. In that
                        // case the change is accepted only on Yes.
                        return IsPropertyNull(modelItem, "AddFragments") && IsPropertyNull(modelItem, "ObjectID") ||
                               MessageBox.Show(Resources.ChangeDataDefinitionMessageForAddFragmentsAndObjectIDsClearing, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                    },
                    PropertyValueChangedHandler = (propertyName, modelItem, newValue, oldValue, isSelectionChanged) =>
                    {
                        // Dependent editors are inactive when the new value is null, an empty
                        // string or not a string at all.
                        var inactive = string.IsNullOrEmpty(newValue as string);

                        // HasObjectId is cleared on every change. It is set to "1" again further
                        // down only when the data definition belongs to no configuration item.
                        var isHasObjectId = modelItem.Properties["HasObjectId"];
                        if (isHasObjectId != null) isHasObjectId.ClearValue();

                        // Only the two dependent properties are visited, and the name test inside
                        // picks the branch for each.
                        foreach (var p in modelItem.Properties.Where(a => a.Name == "AddFragments" || a.Name == "ObjectID"))
                        {
                            // Existing AddFragments and ObjectID values are kept unless the
                            // handler reports a selection change.
                            if (isSelectionChanged) p.ClearValue();

                            if (p.Name.EqualsOrdIgnoreCase("ObjectID"))
                            {
                                // The ObjectID editor settings are found among the property's
                                // attributes and changed in place; nothing happens if no such
                                // attribute is present.
                                var objectIDEditorArgs = p.Attributes.OfType<RelatedObjectEditorArgumentsAttribute>().FirstOrDefault();
                                if (objectIDEditorArgs != null)
                                {
                                    objectIDEditorArgs.IsInactive = inactive;

                                    // When a definition is set, IsInactive stays false unless the
                                    // service reports zero configuration items.
                                    if (!inactive)
                                    {
                                        var dataDefinition = (string)newValue;
                                        if (!string.IsNullOrWhiteSpace(dataDefinition))
                                        {
                                            // If the service call is not valid, mandatory state,
                                            // targets and message are all left as they were.
                                            ServiceResult<Guid[]> classIds = SchemaMetadataClient.GetCIsOfDataDefinition(dataDefinition);
                                            if (classIds.IsValid)
                                            {
                                                // Example: two class ids returned make ObjectID
                                                // mandatory, with TargetCIs holding up to two
                                                // configuration item names. A lookup that fails is
                                                // skipped, so the list can be shorter than the id
                                                // count.
                                                if (classIds.Result.Length > 0)
                                                {
                                                    objectIDEditorArgs.IsMandatory = true;
                                                    // TargetCIs is replaced rather than appended to, so
                                                    // targets from an earlier definition do not remain.
                                                    objectIDEditorArgs.TargetCIs = new System.Collections.Generic.List<Common.Data.SchemaObjectDescriptor>();

                                                    foreach (Guid id in classIds.Result)
                                                    {
                                                        ServiceResult<SchemaConfigurationItem> ci = SchemaMetadataClient.GetConfigurationItemById(id.ToString());
                                                        if (ci.IsValid)
                                                            objectIDEditorArgs.TargetCIs.Add(new Common.Data.SchemaObjectDescriptor { SchemaObjectName = ci.Result.Name, SchemaObjectType = Common.Data.SchemaObjectType.ConfigurationItem});
                                                    }
                                                }
                                                else
                                                {
                                                    // With no owning configuration item, an object ID is
                                                    // meaningless. The editor is disabled with an
                                                    // explanatory message, and HasObjectId records that
                                                    // fact.
                                                    objectIDEditorArgs.IsMandatory = false;
                                                    objectIDEditorArgs.IsInactive = true;
                                                    objectIDEditorArgs.InactiveMessage = string.Format("Object ID is not required, as '{0}' is not included to any Configuration Item", dataDefinition);

                                                    if(isHasObjectId != null) isHasObjectId.SetValue("1");
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Cleared definition: the editor is inactive and shows the
                                        // not-set message.
                                        objectIDEditorArgs.InactiveMessage = Resources.DataDefinitionItemNotSet;
                                    }
                                }
                            }
                            else
                            {
                                // AddFragments branch: only its active/inactive flag follows the
                                // definition; no service call is made.
                                var variablesEditorArguments = p.Attributes.OfType<EditorRequiredArgumentsAttribute>().FirstOrDefault();
                                if (variablesEditorArguments != null)
                                {
                                    variablesEditorArguments.IsInactive = inactive;
                                }
                            }
                        }
                    }
                });

            // AddFragments starts with the not-set message and requires multiple fragments in
            // add-multifragments mode.
            builder.AddCustomAttributes(Activity, "AddFragments",
                new EditorAttribute(typeof (ObjectConfigurationEditor), typeof (System.Activities.Presentation.PropertyEditing.PropertyValueEditor)),
                new ObjectConfigurationArgumentsAttribute(ArgumentEditor.ViewModel.Data.ObjectAttributesMode.AddMultifragments)
                {
                    InactiveMessage = Resources.DataDefinitionItemNotSet,
                    IsMultiFragmentsRequired = true
                });
            // ObjectID cannot be a static pick; dynamic, variable and expression forms are
            // allowed. It is mandatory by default, and the DataDefinition handler may turn that
            // off.
            builder.AddCustomAttributes(Activity, "ObjectID",
                new EditorAttribute(typeof (ObjectReferenceEditor), typeof (System.Activities.Presentation.PropertyEditing.PropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute
                {
                    AllowStatic = false,
                    AllowDynamic = true,
                    AllowVariable = true,
                    AllowExpression = true,
                    InactiveMessage = Resources.DataDefinitionItemNotSet,
                    IsMandatory = true,
                });
            // FragmentIDs is bound to an output workflow variable.
            builder.AddCustomAttributes(Activity, "FragmentIDs",
                new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out)
                );
        }
    }
}
