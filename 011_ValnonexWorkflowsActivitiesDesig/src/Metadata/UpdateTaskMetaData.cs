/*
 * Registers editors for UpdateTask. The Task property gets an inline reference editor limited to
 * the activity business type, and Status gets a pickup filtered to one state group. It then calls
 * the ticket base so the shared ticket properties, such as Summary, Priority and RelatedUsers, are
 * registered for UpdateTask as well.
 */
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.ComponentModel;

using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class UpdateTaskMetaData : TicketActivityBaseMetaData<UpdateTask>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Base and target are both the activity business type, and all three flags are false.
            // WaitForActivity passes the same target and flags but a null base and a dialog
            // editor.
            builder.AddCustomAttributes(
                Activity,
                "Task",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(PropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.BusinessType, "SPSActivityTypeBase"),
                new List<SchemaObjectDescriptor>
                {
                    new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.BusinessType, "SPSActivityTypeBase")
                },
                false,
                false,
                false));

            // This is the same object-status pickup as in UpdateChange, differing only in the
            // StateGroup value inside Filter.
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
                    Filter = "StateGroup = 7"
                });
            // Called last so the ticket base's shared entries are added to the same builder after
            // Task and Status. Without it, this override would register only those two properties.
            base.RegisterMetadata(builder);
        }
    }
}
