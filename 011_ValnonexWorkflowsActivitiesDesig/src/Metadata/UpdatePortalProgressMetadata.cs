/*
 * Sets up property-grid editors for UpdatePortalProgress. There are two single-line plain-text
 * fields capped at 255 characters, each with a distinct prefix. ProcessStep gets its own inline
 * editor, and the service booking identifier is bound through the variables editor as an input. No
 * base registration is called.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;

using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class UpdatePortalProgressMetadata : ActivityMetadata<UpdatePortalProgress>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // This Summary is configured like the ticket base's Summary except that IsHtml is
            // false, so it is edited as plain text. It also uses its own prefix.
            builder.AddCustomAttributes(
                Activity,
                "Summary",
                new System.ComponentModel.EditorAttribute(
                    typeof(LocalizableTextEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new LocalizationTextEditorArgumentsAttribute
                {
                    MaxLength = 255,
                    IsLocalizable = false,
                    IsMultiline = false,
                    IsHtml = false,
                    Prefix = "UPPS"
                });
            // Name shares all settings with Summary above except its prefix string.
            builder.AddCustomAttributes(
                Activity,
                "Name",
                new System.ComponentModel.EditorAttribute(
                    typeof(LocalizableTextEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new LocalizationTextEditorArgumentsAttribute
                {
                    MaxLength = 255,
                    IsLocalizable = false,
                    IsMultiline = false,
                    IsHtml = false,
                    Prefix = "UPPN"
                });
            // ProcessStep gets only an EditorAttribute and no arguments attribute.
            // VisualizationStepEditor uses the inline PropertyValueEditor base rather than a
            // dialog.
            builder.AddCustomAttributes(
                Activity,
                "ProcessStep",
                new System.ComponentModel.EditorAttribute(
                    typeof(VisualizationStepEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)));
            // Spelled ServiceBookingID to match this activity's property, while GetOrderData
            // registers ServiceBookingId. Each string must name the property on its own activity
            // type.
            builder.AddCustomAttributes(
                Activity,
                "ServiceBookingID",
                new System.ComponentModel.EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));
        }
    }
}
