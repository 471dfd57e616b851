/*
 * Configures the designer for DeleteFragment so its ObjectReferences editor depends on the chosen
 * SchemaObjectClass. A lookup editor selects the class. Its changing handler asks before
 * discarding existing references. Its changed handler clears references on a new selection and
 * points the reference editor at the chosen data definition. IsObjectReferencesNotSet decides
 * whether that confirmation is needed.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Data.Asql;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentLookups;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class DeleteFragmentMetaData : DataObjectMetaData<DeleteFragment>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // SchemaObjectClass is a mandatory lookup whose edits run the changing handler and
            // then the changed handler.
            builder.AddCustomAttributes(Activity, "SchemaObjectClass",
                new EditorAttribute(typeof (LookupEditor), typeof (System.Activities.Presentation.PropertyEditing.PropertyValueEditor)),
                new SchemaClassLookupEditorAttribute
                {
                    IsMandatory = true,
                    RequestOptions = DataDefinitionRequestOptions.Dialogs,
                    PropertyValueChangingHandler = (propertyName, modelItem, newValue, oldValue) =>
                    {
                        // Reselecting the same value is refused, so references are never cleared
                        // for a no-op.
                        if (Equals(newValue, oldValue))
                            return false;

                        // No prompt when there are no references; otherwise only Yes lets the
                        // change through.
                        return IsObjectReferencesNotSet(modelItem) || 
                            MessageBox.Show(Resources.ChangeDataDefinitionMessageForObjectIDsClearing, "", MessageBoxButton.YesNo) == MessageBoxResult.Yes;
                    },
                    PropertyValueChangedHandler = (propertyName, modelItem, newValue, oldValue, isSelectionChanged) =>
                    {
                        // The reference editor becomes inactive when the new value is null, empty
                        // or not a string.
                        var inactive = string.IsNullOrEmpty(newValue as string);

                        foreach (var p in modelItem.Properties.Where(a => a.Name == "ObjectReferences"))
                        {
                            // Existing references are dropped only on an actual selection change.
                            if (isSelectionChanged) p.ClearValue();

                            if (p.Name.EqualsOrdIgnoreCase("ObjectReferences"))
                            {
                                // The attribute is updated in place; a property without a
                                // RelatedObjectEditorArgumentsAttribute is left alone.
                                var objectIDEditorArgs = p.Attributes.OfType<RelatedObjectEditorArgumentsAttribute>().FirstOrDefault();
                                if (objectIDEditorArgs != null)
                                {
                                    objectIDEditorArgs.IsInactive = inactive;

                                    // When the class is cleared, the previous TargetCIs stay as
                                    // they were; only IsInactive changes.
                                    if (!inactive)
                                    {
                                        // TargetCIs becomes exactly one descriptor. For example,
                                        // choosing class X lets the editor reference objects of
                                        // data definition X only.
                                        objectIDEditorArgs.TargetCIs = new System.Collections.Generic.List<Common.Data.SchemaObjectDescriptor>
                                        {
                                            new Common.Data.SchemaObjectDescriptor
                                            {
                                                SchemaObjectName = (string) newValue, 
                                                SchemaObjectType = Common.Data.SchemaObjectType.DataDefinition
                                            }
                                        };
                                    }
                                }
                            }
                        }
                    }
                });
            
            // ObjectReferences starts inactive until a class is chosen. It accepts several dynamic
            // references (static picks are not allowed) and hides relations and related data
            // definitions.
            builder.AddCustomAttributes(Activity, "ObjectReferences",
                                        new EditorAttribute(typeof (ObjectReferenceEditor), typeof (System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                        new RelatedObjectEditorArgumentsAttribute
                                        {
                                            InactiveMessage = Resources.DataDefinitionItemNotSet,
                                            IsInactive = true,
                                            AllowStatic = false,
                                            AllowDynamic = true,
                                            MultiSelect = true,
                                            HideRelatons = true,
                                            ShowRelatedDataDefinitions = false,
                                            IsDynamicAddExpressionEnabled = true,
                                            IsDynamicReletedObjectsEnabled = true
                                        });
        }

        /// <summary>
        /// Returns true when ObjectReferences has no model value, a null current value or an empty
        /// list. It throws NotSupportedException if the activity has no such property, and the cast
        /// fails if the value is not a List&lt;ObjectReference&gt;.
        /// </summary>
        private bool IsObjectReferencesNotSet(ModelItem modelItem)
        {
            ModelProperty p = modelItem.Properties["ObjectReferences"];
            if (p == null)
                throw new System.NotSupportedException(string.Format("Property '{0}' not found", "ObjectReferences"));
            if (p.Value == null || p.Value.GetCurrentValue() == null)
                return true;

            var val = (System.Collections.Generic.List<ObjectReference>)p.Value.GetCurrentValue();
            return val.Count == 0;
        }
    }
}
