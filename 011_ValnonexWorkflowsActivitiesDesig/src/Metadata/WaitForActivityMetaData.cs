/*
 * Configures the designer for WaitForActivity. Its Activity property gets a dialog-based reference
 * editor restricted to the activity business type, and Reason is bound through the variables
 * editor as an output. No base registration is called.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class WaitForActivityMetaData : ActivityMetadata<WaitForActivity>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // The bare Activity argument is the inherited metadata member giving the owner type,
            // while the string "Activity" names the WaitForActivity property being configured. The
            // types are written with full namespaces because this file imports neither
            // System.Collections.Generic nor the common data namespace.
            builder.AddCustomAttributes(
                Activity,
                "Activity",
                new System.ComponentModel.EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null,
                    new System.Collections.Generic.List<Valnonex.Workflows.Activities.Common.Data.SchemaObjectDescriptor>
                    {
                        new Valnonex.Workflows.Activities.Common.Data.SchemaObjectDescriptor(
                            System.Guid.Empty,
                            Valnonex.Workflows.Activities.Common.Data.SchemaObjectType.BusinessType,
                            "SPSActivityTypeBase")
                    },
                    false,
                    false,
                    false));

            // Reason is passed ArgumentDirection.Out, so the variables editor treats it as an
            // output binding.
            builder.AddCustomAttributes(
                Activity,
                "Reason",
                new System.ComponentModel.EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
        }
    }
}
