/*
 * Wires the UpdateObjectStatus activity's editors so the selected schema type drives three
 * dependent properties. ObjectsToUpdate, NewStatus and NewStatusReason are all registered
 * inactive. Once a type is set, the SchemaType changed handler re-activates them and clears their
 * values on a selection change. It also points the object picker at the chosen class and filters
 * both status pickups by that type's state group. There is no changing handler, so a new type is
 * applied without a confirmation prompt.
 */
using Valnonex.Contracts.Platform;
using Valnonex.Contracts.Platform.Schema.DataContracts;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentLookups;
using System;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using System.Linq;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class UpdateObjectStatusMetaData : ActivityMetadata<UpdateObjectStatus>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            builder.AddCustomAttributes(
                Activity,
                "SchemaType",
                new EditorAttribute(typeof(LookupEditor), typeof(PropertyValueEditor)),
                new SchemaTypeLookupEditorAttribute(ConfigurationItemRequestOptions.AllowSubTypes)
                {
                    IsMandatory = true,
                    PropertyValueChangedHandler = (propertyName, modelItem, newValue, oldValue, isSelectionChanged) =>
                    {
                        // The null checks here and below skip any dependent the model item does
                        // not return.
                        ModelProperty property = modelItem.Properties["ObjectsToUpdate"];
                        if (property != null)
                        {
                            if (isSelectionChanged)
                            {
                                property.ClearValue();
                            }

                            // The break means only the first RelatedObjectEditorArgumentsAttribute
                            // is updated; any further ones keep their old settings.
                            foreach (RelatedObjectEditorArgumentsAttribute def in property.Attributes.OfType<RelatedObjectEditorArgumentsAttribute>())
                            {
                                def.IsInactive = newValue == null;
                                // The target list is rebuilt on every pass, so clearing the type
                                // leaves it empty. Unlike UpdateObject, the raw type name is used
                                // with no metadata lookup.
                                def.TargetCIs = new System.Collections.Generic.List<SchemaObjectDescriptor>();
                                if (newValue != null)
                                {
                                    def.TargetCIs.Add(new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, (string)newValue));
                                }

                                break;
                            }
                        }

                        // The same clear-and-retarget pattern is applied to both status pickups,
                        // again touching only their first PickupEditorArgumentsAttribute.
                        foreach (string propertyName2 in new string[] { "NewStatus", "NewStatusReason" })
                        {
                            property = modelItem.Properties[propertyName2];
                            if (property == null)
                            {
                                continue;
                            }

                            if (isSelectionChanged)
                            {
                                property.ClearValue();
                            }

                            foreach (PickupEditorArgumentsAttribute def2 in property.Attributes.OfType<PickupEditorArgumentsAttribute>())
                            {
                                def2.IsInactive = newValue == null;
                                // Doubling each single quote keeps the type name a valid quoted
                                // literal; for example, Foo'Bar becomes 'Foo''Bar'. The subquery
                                // keeps rows whose StateGroup equals the StateGroup meta-info
                                // value of the type with that name. A cleared type sets an empty
                                // filter.
                                def2.Filter = newValue != null
                                                     ? $"EXISTS(SUBQUERY([Schema-MetaInfo] AS M, M.ID, M.Name = 'StateGroup' AND CAST(M.Value, integer) = base.StateGroup AND EXISTS(SUBQUERY(BasicSchemaObjectType AS B, B.ID, B.ID = M.BelongsToType AND B.Name = '{newValue.ToString().Replace("'", "''")}'))))"
                                                     : string.Empty;

                                break;
                            }
                        }
                    }
                });

            // Starts inactive, with AllowStatic false, until the SchemaType handler supplies a
            // target class.
            builder.AddCustomAttributes(
                Activity,
                "ObjectsToUpdate",
                new EditorAttribute(typeof(ObjectReferenceEditor), typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute
                {
                    AllowStatic = false,
                    InactiveMessage = "Please specify Configuration Item",
                    IsInactive = true
                });

            // Starts inactive with no Filter; both are set by the SchemaType handler.
            builder.AddCustomAttributes(
                Activity,
                "NewStatus",
                new EditorAttribute(typeof(PickupValueEditor), typeof(DialogPropertyValueEditor)),
                new PickupEditorArgumentsAttribute
                {
                    AllowStatic = true,
                    AllowVariable = true,
                    MultiSelect = false,
                    PickupClassName = "SPSCommonPickupObjectStatus",
                    ValueColumnName = "Value",
                    DisplayStringColumnName = "DisplayString",
                    InactiveMessage = "Please specify Configuration Item",
                    IsInactive = true
                });

            // Uses its own editor type instead of PickupValueEditor, while its arguments mirror
            // NewStatus apart from the pickup class.
            builder.AddCustomAttributes(
                Activity,
                "NewStatusReason",
                new EditorAttribute(typeof(UpdateObjectStatusReasonPickupValueEditor), typeof(DialogPropertyValueEditor)),
                new PickupEditorArgumentsAttribute
                {
                    AllowStatic = true,
                    AllowVariable = true,
                    MultiSelect = false,
                    PickupClassName = "SPSCommonPickupObjectStateReason",
                    ValueColumnName = "Value",
                    DisplayStringColumnName = "DisplayString",
                    InactiveMessage = "Please specify Configuration Item",
                    IsInactive = true
                });
        }
    }
}
