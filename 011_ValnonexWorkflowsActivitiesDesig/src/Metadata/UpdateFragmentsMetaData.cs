/*
 * Ties the UpdateFragmentsActivity properties together in the designer. DataDefinition is a
 * mandatory schema class lookup, ConfigureFragments is an object configuration editor in
 * multi-fragment update mode, and FragmentIDs is an input variable. Changing DataDefinition asks
 * before configured fragments are discarded and clears them when the selection really changed.
 * While no data definition is chosen, the ConfigureFragments editor is switched inactive and shows
 * its DataDefinitionItemNotSet message.
 */
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using System.Activities.Presentation.PropertyEditing;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data;
using System.Activities;
using Valnonex.Workflows.Activities.Design.ArgumentLookups;
using System.Linq;
using System.Activities.Presentation.Model;
using System.Windows;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class UpdateFragmentsMetaData : ActivityMetadata<UpdateFragmentsActivity>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // IsMandatory set to true marks DataDefinition as required in the lookup; the two
            // handlers below keep ConfigureFragments consistent with it.
            builder.AddCustomAttributes(Activity, "DataDefinition", new EditorAttribute(
                typeof(LookupEditor), typeof(PropertyValueEditor)),
                new SchemaClassLookupEditorAttribute
                {
                    IsMandatory = true,

                    // ask for confirm, if ConfigureFragments contains any data
                    PropertyValueChangingHandler = (propertyName, modelItem, newValue, oldValue) =>
                    {
                        // Picking the current value again returns false, so it counts as no
                        // change.
                        if (Equals(newValue, oldValue)) return false;
                        
                        // The prompt appears only when ConfigureFragments already holds data;
                        // answering Yes lets the change go ahead.
                        var IsConfirmed = IsPropertyNull(modelItem, UpdateFragmentsActivity.PropertyName_ConfigureFragments) ||
                                                         MessageBox.Show(Resources.ChangeDataDefinitionMessageForUpdateFragmentsClearing,
                                                         "", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                        return IsConfirmed;
                    },

                    //Disable/Enable editors according lookup value
                    PropertyValueChangedHandler = (propertyName, modelItem, newValue, oldValue, isSelectionChanged) =>
                    {
                        // Any value other than a non-empty string, including null, marks the
                        // fragments editor inactive.
                        var inactive = string.IsNullOrEmpty(newValue as string);
                        // Matches ConfigureFragments by name, and the loop body runs once for each
                        // property with that name.
                        foreach (var property in modelItem.Properties.Where(a => a.Name == UpdateFragmentsActivity.PropertyName_ConfigureFragments))
                        {
                            // Fragments are cleared only when the selection really changed, since
                            // they were configured for the previous data definition.
                            if (isSelectionChanged) property.ClearValue();
                            var editorAttributes = property.Attributes.OfType<EditorRequiredArgumentsAttribute>().FirstOrDefault();
                            // A property that carries no EditorRequiredArgumentsAttribute is left
                            // untouched.
                            if (editorAttributes == null) continue;

                            // The flag is set on the attribute instance found on the property
                            // itself, so it reaches the editor that reads that attribute.
                            editorAttributes.IsInactive = inactive;
                        }
                    }
                });

            // UpdateMultiFragments mode and IsMultiFragmentsRequired select the multi-fragment
            // form. InactiveMessage is what the editor shows while DataDefinition is empty.
            builder.AddCustomAttributes(Activity, "ConfigureFragments",
                new EditorAttribute(
                  typeof(ObjectConfigurationEditor), typeof(PropertyValueEditor)),
                new ObjectConfigurationArgumentsAttribute(ObjectAttributesMode.UpdateMultiFragments)
                {
                    InactiveMessage = Resources.DataDefinitionItemNotSet,
                    IsMultiFragmentsRequired = true
                });

            // The variables editor with In direction means the fragment ids are read from an
            // existing variable.
            builder.AddCustomAttributes(Activity, "FragmentIDs", new EditorAttribute(
                typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));
        }
    }
}
