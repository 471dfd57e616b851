/*
 * Configures the designer for the CreateObject activity so that the chosen schema type drives the
 * object configuration editor. The SchemaType lookup carries two callbacks. One runs before a
 * change and may ask the user to confirm; the other runs after it, clears ObjectConfiguration and
 * toggles that editor's inactive flag. ObjectConfiguration itself gets an editor in create mode
 * with an inactive message, and ObjectID is bound to an output variable.
 */
using Valnonex.Data.Asql;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data;
using Valnonex.Workflows.Activities.Design.ArgumentLookups;
using Valnonex.Workflows.Activities.Design.Properties;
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
    /// Meta data for the <see cref="CreateObject"/> activity.
    /// </summary>
    public class CreateObjectMetaData : DataObjectMetaData<CreateObject>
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
            builder.AddCustomAttributes(
                this.Activity,
                "SchemaType",
                new EditorAttribute(typeof(LookupEditor), typeof(PropertyValueEditor)),
                new SchemaTypeLookupEditorAttribute
                    {
                        IsMandatory = true,
                        PropertyValueChangingHandler = (propertyName, modelItem, newValue, oldValue) =>
                        {
                            // Re-selecting the same type returns false before any prompt is shown.
                            if (Equals(newValue, oldValue))
                            {
                                return false;
                            }

                            // Confirmation is asked only when ObjectConfiguration already holds
                            // something, since a selection change clears it. The user's Yes
                            // becomes true and No becomes false; with nothing set, the change goes
                            // ahead silently.
                            if (!this.IsPropertyNull(modelItem, this.ObjectConfigurationPropertyName))
                            {
                                return MessageBox.Show(
                                    Properties.Resources.ChangeCITypeMessageForObjectConfigurationClearing,
                                    string.Empty,
                                    MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                            }

                            return true;
                        },
                        PropertyValueChangedHandler = (propertyName, modelItem, newValue, oldValue, isSelectionChanged) =>
                        {
                            // A null new value means the type was cleared. For example, clearing
                            // SchemaType gives true and marks the ObjectConfiguration editor
                            // inactive, while picking a type gives false and reactivates it.
                            var hasNoValue = newValue == null;

                            // Where compares names with ordinal equality, so only a property named
                            // exactly ObjectConfiguration is visited.
                            foreach (var property in modelItem.Properties
                                .Where(a => a.Name == this.ObjectConfigurationPropertyName))
                            {
                                // Only a notification with isSelectionChanged set wipes the stored
                                // configuration; other notifications leave it intact.
                                if (isSelectionChanged)
                                {
                                    property.ClearValue();
                                }

                                if (property.Name.EqualsOrdIgnoreCase(this.ObjectConfigurationPropertyName))
                                {
                                    var objectConfigAttributes =
                                        property.Attributes.OfType<ObjectConfigurationArgumentsAttribute>().FirstOrDefault();
                                    // A property without an ObjectConfigurationArgumentsAttribute
                                    // has nothing to toggle and is skipped.
                                    if (objectConfigAttributes == null)
                                    {
                                        continue;
                                    }

                                    objectConfigAttributes.IsInactive = hasNoValue;
                                }
                            }
                        }
                    });
            
            // Registered under the same field the handlers search for, which is how they find this
            // attribute and its IsInactive flag.
            builder.AddCustomAttributes(
                this.Activity,
                this.ObjectConfigurationPropertyName,
                new EditorAttribute(typeof(ObjectConfigurationEditor), typeof(PropertyValueEditor)),
                    new ObjectConfigurationArgumentsAttribute(ObjectAttributesMode.CreateConfigurationItem)
                    {
                        InactiveMessage = Resources.ConfigurationItemNotSet
                    });

            // The Out direction lets the designer bind a variable that receives ObjectID from the
            // activity.
            builder.AddCustomAttributes(
                this.Activity,
                "ObjectID",
                new EditorAttribute(typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
        }

        #endregion
    }
}
