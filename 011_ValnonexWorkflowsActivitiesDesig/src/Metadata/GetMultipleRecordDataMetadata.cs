/*
 * Sets up GetMultipleRecordData in the designer with its own designer control. It reuses the
 * shared record-data editors registered by the base class and adds an output variable editor for
 * RowsCount.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.ActivityEditors;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class GetMultipleRecordDataMetadata : GetRecordDataMetadata<GetMultipleRecordData>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Replaces the default designer surface with GetMultipleRecordDataEditor.
            builder.AddCustomAttributes(Activity, new DesignerAttribute(typeof(GetMultipleRecordDataEditor)));
            // Adds the WhereExpression, SchemaObjectName and HasResult editors shared with the
            // single-record activity.
            base.RegisterMetadata(builder);
            builder.AddCustomAttributes(Activity, "RowsCount",
                new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out)
                );
        }
    }
}
