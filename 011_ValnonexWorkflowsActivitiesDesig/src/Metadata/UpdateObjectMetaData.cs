/*
 * Configures the UpdateObject activity so the chosen schema type governs two dependent properties,
 * ObjectConfiguration and ObjectReferences. Before a SchemaType change, the changing handler asks
 * for confirmation if either dependent already holds a value. After the change, the changed
 * handler clears both on a selection change and toggles their inactive flags. It also rebuilds the
 * reference picker's target list from a schema metadata lookup of the new type name. The dependent
 * editors are registered with an inactive message, and UpdatedObjectIDs gets a variables dialog.
 */
using Valnonex.Data.Asql;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data;
using Valnonex.Workflows.Activities.Design.ArgumentLookups;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    /// <summary>
    /// Meta data for the <see cref="UpdateObject"/> activity.
    /// </summary>
    public class UpdateObjectMetaData : DataObjectMetaData<UpdateObject>
    {
        #region Constants

        /// <summary>
        /// The name of the configuration item property
        /// </summary>
        private string ObjectConfigurationPropertyName = "ObjectConfiguration";

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Registers all the remaining metadata for this activity (which has not been registered previously).
        /// </summary>
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // These names and the ObjectConfiguration field must match the activity's properties.
            // They are shared by both handlers and the registrations, so a rename has to change
            // all of them together.
            const string SchemaTypePropertyName = "SchemaType";
            const string ObjectReferencesPropertyName = "ObjectReferences";

            builder.AddCustomAttributes(
                this.Activity,
                SchemaTypePropertyName,
                new EditorAttribute(typeof(LookupEditor), typeof(PropertyValueEditor)),
                new SchemaTypeLookupEditorAttribute
                    {
                        IsMandatory = true,
                        PropertyValueChangingHandler = (propertyName, modelItem, newValue, oldValue) =>
                        {
                            // An unchanged value returns false at once, before any dialog.
                            if (Equals(newValue, oldValue))
                            {
                                return false;
                            }

                            // Prompts when either dependent is non-null, since a selection change
                            // clears both. Yes maps to true and No to false; with both empty the
                            // change goes ahead without asking.
                            if (!this.IsPropertyNull(
                                modelItem,
                                this.ObjectConfigurationPropertyName)
                                || !this.IsPropertyNull(modelItem, ObjectReferencesPropertyName))
                            {
                                return MessageBox.Show(
                                    Properties.Resources.ChangeCITypeMessageForObjectConfigurationAndObjectIDClearing,
                                    string.Empty,
                                    MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                            }

                            return true;
                        },
                        PropertyValueChangedHandler = (propertyName, modelItem, newValue, oldValue, isSelectionChanged) =>
                            {
                                // True when SchemaType was cleared; drives the inactive flag of
                                // both dependent editors.
                                var hasNoValue = newValue == null;

                                // Ordinal equality in Where limits the loop to the two dependent
                                // properties; every other property of the item is left alone.
                                foreach (var property in modelItem.Properties
                                    .Where(
                                        a =>
                                        a.Name == this.ObjectConfigurationPropertyName
                                            || a.Name == ObjectReferencesPropertyName))
                                {
                                    // Only a selection change wipes the stored values; other
                                    // notifications keep them.
                                    if (isSelectionChanged)
                                    {
                                        property.ClearValue();
                                    }

                                    if (property.Name.EqualsOrdIgnoreCase(this.ObjectConfigurationPropertyName)
                                        || property.Name.EqualsOrdIgnoreCase(ObjectReferencesPropertyName))
                                    {
                                        // Both attribute kinds are looked up on each property;
                                        // whichever is present is updated, and a missing one is
                                        // skipped.
                                        var objectConfigAttributes =
                                            property.Attributes.OfType<ObjectConfigurationArgumentsAttribute>().FirstOrDefault();

                                        if (objectConfigAttributes != null)
                                        {
                                            objectConfigAttributes.IsInactive = hasNoValue;
                                        }

                                        var relatedObjectAttributes =
                                            property.Attributes.OfType<RelatedObjectEditorArgumentsAttribute>().FirstOrDefault();
                                        if (relatedObjectAttributes != null)
                                        {
                                            // Clearing the type marks the reference picker
                                            // inactive but leaves its previous TargetCIs in place;
                                            // they are rebuilt only when a non-blank type name
                                            // arrives.
                                            relatedObjectAttributes.IsInactive = hasNoValue;
                                            if (!hasNoValue)
                                            {
                                                // The cast assumes SchemaType values are strings; a
                                                // blank or whitespace name keeps the old targets.
                                                var schema = (string)newValue;
                                                if (!string.IsNullOrWhiteSpace(schema))
                                                {
                                                    // The list is replaced before the lookup, so a
                                                    // failed lookup leaves no targets rather than the
                                                    // previous type's.
                                                    relatedObjectAttributes.TargetCIs =
                                                        new System.Collections.Generic.List<SchemaObjectDescriptor>();

                                                    // Example: selecting Foo with a valid lookup leaves
                                                    // one Class descriptor whose name comes from the
                                                    // lookup result, not from newValue. An invalid
                                                    // result leaves the list empty.
                                                    var objectConfigClass =
                                                        SchemaMetadataClient.GetConfigurationItemByName((string)newValue);
                                                    if (objectConfigClass.IsValid)
                                                    {
                                                        relatedObjectAttributes.TargetCIs.Add(
                                                            new SchemaObjectDescriptor
                                                                {
                                                                    SchemaObjectName = objectConfigClass.Result.Name,
                                                                    SchemaObjectType = SchemaObjectType.Class
                                                                });
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                    });

            // Passes null for both leading descriptor arguments; the SchemaType handler fills
            // TargetCIs once a type is chosen.
            builder.AddCustomAttributes(
                this.Activity,
                ObjectReferencesPropertyName,
                new EditorAttribute(typeof(ObjectReferenceEditor), typeof(PropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null,
                    null,
                    true,
                    true,
                    true,
                    true,
                    true,
                    string.Empty,
                    false,
                    true,
                    null,
                    true)
                {
                    InactiveMessage = Resources.ConfigurationItemNotSet
                });

            // Update mode sets this editor apart from CreateObject's create-mode configuration. It
            // shares the same inactive message as the reference picker.
            builder.AddCustomAttributes(
                this.Activity,
                this.ObjectConfigurationPropertyName,
                new EditorAttribute(typeof(ObjectConfigurationEditor), typeof(PropertyValueEditor)),
                new ObjectConfigurationArgumentsAttribute(ObjectAttributesMode.UpdateConfigurationItem)
                {
                    InactiveMessage = Resources.ConfigurationItemNotSet
                });

            builder.AddCustomAttributes(
                this.Activity,
                "UpdatedObjectIDs",
                new EditorAttribute(typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));
        }

        #endregion
    }
}
