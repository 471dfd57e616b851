/*
 * Registers the variables editor for the InstanceId, WorkflowName and ProcessId properties of
 * GetWorkflowInfo. Each uses ArgumentDirection.Out, so the designer offers variables that the
 * activity writes its results into.
 */
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using System.Activities.Presentation.PropertyEditing;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using System.Activities;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class GetWorkflowInfoMetaData : ActivityMetadata<GetWorkflowInfo>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // The same editor and arguments are repeated for all three properties, so any further
            // output property needs its own matching call.
            builder.AddCustomAttributes(Activity, "InstanceId", new EditorAttribute(
                typeof(VariablesEditor), typeof(DialogPropertyValueEditor)), 
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
            builder.AddCustomAttributes(Activity, "WorkflowName", new EditorAttribute(
                typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
            builder.AddCustomAttributes(Activity, "ProcessId", new EditorAttribute(
                typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
        }
    }
}
