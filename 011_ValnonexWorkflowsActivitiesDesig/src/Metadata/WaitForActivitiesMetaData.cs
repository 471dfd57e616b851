/*
 * Configures the WaitForActivities activity so the designer offers a multi-select reference dialog
 * for the items to wait on and a variables dialog for the result. The picker's target list names
 * four classes. ClosedActivityIds is bound as an Out argument so a workflow variable can receive
 * it. No handlers are attached, so both editors keep their registered settings.
 */
using Valnonex.Contracts.Platform;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using System.Collections.Generic;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    /// <summary>
    /// Meta data for the <see cref="WaitForActivities"/> activity.
    /// </summary>
    public class WaitForActivitiesMetaData : ActivityMetadata<WaitForActivities>
    {
        #region Public Methods and Operators

        /// <summary>
        /// Registers all the remaining metadata for this activity (which has not been registered previously).
        /// </summary>
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Both names must match the activity's properties for the attributes below to attach.
            const string ActivityIdsPropertyName = "ActivityIds";
            const string ClosedActivityIdsPropertyName = "ClosedActivityIds";

            // MultiSelect lets several references be picked for ActivityIds. Each of the four
            // TargetCIs entries is a Class descriptor, so accepting another class means adding a
            // descriptor to this list.
            builder.AddCustomAttributes(
                this.Activity,
                ActivityIdsPropertyName,
                new EditorAttribute(typeof(ObjectReferenceEditor), typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute
                    {
                        MultiSelect = true,
                        AllowStatic = false,
                        TargetCIs = new List<SchemaObjectDescriptor>
                            {
                                new SchemaObjectDescriptor(
                                    Guid.Empty,
                                    SchemaObjectType.Class,
                                    "SPSActivityTypeBase"),
                                new SchemaObjectDescriptor(
                                    Guid.Empty,
                                    SchemaObjectType.Class,
                                    "SPSActivityTypeIncident"),
                                new SchemaObjectDescriptor(
                                    Guid.Empty,
                                    SchemaObjectType.Class,
                                    "SVMChangeRequestType"),
                                new SchemaObjectDescriptor(
                                    Guid.Empty,
                                    SchemaObjectType.Class,
                                    "SPSActivityTypeGroupTicket")
                            }
                    });

            // The Out direction makes this a result of the activity that the designer binds to a
            // variable.
            builder.AddCustomAttributes(
                this.Activity,
                ClosedActivityIdsPropertyName,
                new EditorAttribute(typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(
                    true,
                    ArgumentDirection.Out));
        }

        #endregion
    }
}
