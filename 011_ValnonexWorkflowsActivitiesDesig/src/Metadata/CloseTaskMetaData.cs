/*
 * Adds the CloseTask activity's own editors on top of the shared ticket metadata. After the base
 * registration it attaches a picker for the task to close and a single-choice pickup for the
 * closing reason.
 */
using System;
using System.Collections.Generic;
using System.Activities.Presentation.Metadata;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class CloseTaskMetaData : TicketActivityBaseMetaData<CloseTask>
    {
        /// <summary>
        /// Registers all the remaining metadata for this activity (which has not been registered previously).
        /// </summary>
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Runs first so the shared ticket attributes are registered in addition to the two
            // below; dropping the call loses them.
            base.RegisterMetadata(builder);

            // Anchor and sole target are both SPSActivityTypeBase, and the flag sequence matches
            // the one CloseChange uses for its Change picker.
            builder.AddCustomAttributes(Activity, "Task",
                new EditorAttribute(typeof(ObjectReferenceEditor), typeof(PropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, "SPSActivityTypeBase"),
                    new List<SchemaObjectDescriptor>
                        {
                            new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, "SPSActivityTypeBase")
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

            // Unlike CloseChange, this filter constrains both StateGroup and State, so a reason
            // has to match both values to be offered.
            builder.AddCustomAttributes(
                Activity,
                "Reason",
                new EditorAttribute(typeof(PickupValueEditor), typeof(DialogPropertyValueEditor)),
                new PickupEditorArgumentsAttribute
                    {
                        AllowStatic = true,
                        AllowVariable = true,
                        MultiSelect = false,
                        Filter = "StateGroup = 7 AND State = 204",
                        PickupClassName = "SPSCommonPickupObjectStateReason"
                    });
        }
    }
}
