/*
 * Attaches design-time property editors to the ChangeApproval activity by adding attributes
 * through the AttributeTableBuilder passed to RegisterMetadata. Two object-reference pickers cover
 * who decides: individual users through a data definition, and roles through a class. Both pickers
 * are anchored on the same SVMChangeRequestType descriptor. Three variable dialogs bind the change
 * as input and the task IDs and approval result as outputs. Nothing runs at edit time here; the
 * attributes only tell the designer which editor to use for each named property.
 */
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using System;
using System.Collections.Generic;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using Valnonex.Workflows.Activities.Design.Properties;
using System.ComponentModel;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    using Valnonex.Workflows.Activities.Approval;

    public class ChangeApprovalMetadata : ActivityMetadata<ChangeApproval>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Each property name string must match a property of the activity, or the editor no
            // longer reaches it after a rename. The positional flags here are identical to those
            // for DecisionMakerRoles, so the two pickers differ only in what they target.
            builder.AddCustomAttributes(
                this.Activity,
                "DecisionMakers",
                new EditorAttribute(typeof(ObjectReferenceEditor), typeof(PropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, "SVMChangeRequestType"),
                    new List<SchemaObjectDescriptor>
                        {
                            new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.DataDefinition, "SPSUserClassBase")
                        },
                    true,
                    true,
                    true,
                    true,
                    true,
                    string.Empty,
                    false,
                    false,
                    null,
                    true));

            // Targets SPSSecurityTypeRole as a Class, whereas DecisionMakers targets
            // SPSUserClassBase as a DataDefinition.
            builder.AddCustomAttributes(
                this.Activity,
                "DecisionMakerRoles",
                new EditorAttribute(typeof(ObjectReferenceEditor), typeof(PropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, "SVMChangeRequestType"),
                    new List<SchemaObjectDescriptor>
                        {
                            new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, "SPSSecurityTypeRole")
                        },
                    true,
                    true,
                    true,
                    true,
                    true,
                    string.Empty,
                    false,
                    false,
                    null,
                    true));

            builder.AddCustomAttributes(
                this.Activity,
                "ApprovalTaskIds",
                new EditorAttribute(typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, System.Activities.ArgumentDirection.Out));

            // Change is the only In binding in this class, and unlike the three Out bindings its
            // first flag is false.
            builder.AddCustomAttributes(
                this.Activity,
                "Change",
                new EditorAttribute(typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(false, System.Activities.ArgumentDirection.In));

            builder.AddCustomAttributes(
                this.Activity,
                "Approved",
                new EditorAttribute(typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, System.Activities.ArgumentDirection.Out));
        }
    }
}
