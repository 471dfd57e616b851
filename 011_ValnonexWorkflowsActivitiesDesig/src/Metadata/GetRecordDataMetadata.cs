/*
 * Registers editors common to the record-data activities, for whichever activity type T is.
 * WhereExpression and SchemaObjectName share the inline GetDataEditor, and HasResult is bound to
 * an output variable. Derived classes call or inherit RegisterMetadata to pick these up.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public abstract class GetRecordDataMetadata<T> : ActivityMetadata<T>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // WhereExpression and SchemaObjectName both use GetDataEditor as an inline editor
            // rather than a dialog.
            builder.AddCustomAttributes(Activity, "WhereExpression",
                new EditorAttribute(typeof(GetDataEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor))
                );

            builder.AddCustomAttributes(Activity, "SchemaObjectName",
                new EditorAttribute(typeof (GetDataEditor), typeof (System.Activities.Presentation.PropertyEditing.PropertyValueEditor))
                );

            // HasResult is written to an output workflow variable chosen in a dialog.
            builder.AddCustomAttributes(Activity, "HasResult",
                new EditorAttribute(typeof (VariablesEditor), typeof (System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out)
                );
        }
    }
}
