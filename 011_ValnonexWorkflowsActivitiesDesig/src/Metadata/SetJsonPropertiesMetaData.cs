/*
 * Sets the designer editors for SetJsonPropertiesActivity. Object is an input variable and Result
 * an output variable, both picked with the variables editor. Properties uses the parameters editor
 * with the journal parameters type provider and lets the user add, remove, rename and retype
 * entries.
 */
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using System.Activities.Presentation.PropertyEditing;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using System.Activities;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    /// <summary>
    /// Unlike AddJournalEntry, nothing here derives the Properties list from templates or tracks
    /// its state; the user builds it entirely by hand in the editor.
    /// </summary>
    public class SetJsonPropertiesMetaData : ActivityMetadata<SetJsonPropertiesActivity>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // set variables editor as editor for property
            builder.AddCustomAttributes(Activity, "Object", new EditorAttribute(
                    typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            // set parameters editor as editor for property
            builder.AddCustomAttributes(Activity, "Properties", new EditorAttribute(
                    typeof(ParametersEditor), typeof(DialogPropertyValueEditor)),
                    new ParametersEditorArgumentsAttribute
                    {
                        ParameterTypesProvider = new ArgumentEditor.ViewModel.Parameters.JournalParametersProvider(),                        
                        AllowAdd = true,
                        AllowRemove = true,
                        AllowEditName = true,
                        AllowEditType = true
                    });

            // set variables editor as editor for property
            builder.AddCustomAttributes(Activity, "Result", new EditorAttribute(
                    typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
        }
    }
}
