/*
 * Registers designer editors for the UpdateChange activity. The Change property gets an inline
 * object-reference editor limited to the change-request business type, and Status gets a filtered
 * pickup editor. The builder is then handed to the inherited CreateOperationMetadata registration
 * so that its entries are added as well.
 */
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.ComponentModel;

using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class UpdateChangeMetaData : CreateOperationMetadata<UpdateChange>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Change uses PropertyValueEditor as its editor base rather than
            // DialogPropertyValueEditor, so the reference editor sits inline in the grid. Its base
            // and only target are the same change-request business type, and all three flags are
            // false.
            builder.AddCustomAttributes(
                Activity,
                "Change",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(PropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.BusinessType, "SVMChangeRequestType"),
                new List<SchemaObjectDescriptor>
                {
                    new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.BusinessType, "SVMChangeRequestType")
                },
                false,
                false,
                false));

            // UpdateTask registers this same object-status pickup with a different StateGroup
            // value in Filter. The filter string is the only difference between the two Status
            // registrations.
            builder.AddCustomAttributes(
                Activity,
                "Status",
                new EditorAttribute(
                    typeof(PickupValueEditor),
                    typeof(DialogPropertyValueEditor)),
                new PickupEditorArgumentsAttribute
                {
                    AllowStatic = true,
                    AllowVariable = true,
                    MultiSelect = false,
                    PickupClassName = "SPSCommonPickupObjectStatus",
                    ValueColumnName = "Value",
                    DisplayStringColumnName = "DisplayString",
                    Filter = "StateGroup = 84"
                });
            // This runs after the entries above, so the base class's registrations land in the
            // same builder. Removing it would mean this override no longer adds them for
            // UpdateChange.
            base.RegisterMetadata(builder);
        }
    }
}
