/*
 * Extends the shared ticket metadata for the CloseChange activity. The base registration runs
 * first, then a picker for the change to close and a single-choice pickup for the closing reason
 * are added.
 */
using System.Activities.Presentation.Metadata;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    using Valnonex.Workflows.Activities.Common.Data;
    using Valnonex.Workflows.Activities.Design.ArgumentEditor;
    using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
    using System;
    using System.Activities.Presentation.PropertyEditing;
    using System.Collections.Generic;
    using System.ComponentModel;

    public class CloseChangeMetaData : TicketActivityBaseMetaData<CloseChange>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Runs before the property-specific registrations so the base class's attributes are
            // added alongside these; dropping the call loses whatever the base registers.
            base.RegisterMetadata(builder);


            // The anchor and the single target descriptor both name SVMChangeRequestType. The
            // flags differ from the ChangeApproval pickers in the first three positions and the
            // eighth.
            builder.AddCustomAttributes(Activity, "Change",
                new EditorAttribute(typeof(ObjectReferenceEditor), typeof(PropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, "SVMChangeRequestType"),
                    new List<SchemaObjectDescriptor>
                        {
                            new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, "SVMChangeRequestType")
                        },
                    false,
                    false,
                    false,
                    true,
                    true,
                    string.Empty,
                    false,
                    true,
                    null,
                    true));

            // The Filter text goes to the pickup unchanged and limits reasons to one fixed State
            // value; MultiSelect false keeps it to a single reason.
            builder.AddCustomAttributes(
                Activity,
                "Reason",
                new EditorAttribute(typeof(PickupValueEditor), typeof(DialogPropertyValueEditor)),
                new PickupEditorArgumentsAttribute
                    {
                        AllowStatic = true,
                        AllowVariable = true,
                        MultiSelect = false,
                        Filter = "State = 10013",
                        PickupClassName = "SPSCommonPickupObjectStateReason"
                    });
        }
    }
}
