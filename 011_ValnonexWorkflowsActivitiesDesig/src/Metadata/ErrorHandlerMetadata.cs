/*
 * Configures the designer for the ErrorHandler activity. A type-level DesignerAttribute swaps in
 * ErrorHandlerEditor as its view. Exception, ExceptionMessage and Result each get the dialog
 * variables editor, with variables allowed and output as the default direction.
 */
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.ActivityEditors;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{

    public class ErrorHandlerMetadata : ActivityMetadata<Valnonex.Workflows.Activities.ErrorHandler>
    {
      public override void RegisterMetadata(AttributeTableBuilder builder)
      {
          // Registered without a property name, so it applies to the activity type itself rather
          // than to one of its properties.
          builder.AddCustomAttributes(Activity,new DesignerAttribute(typeof(ErrorHandlerEditor)));

          // All three properties use output as the default direction, so the editor offers them as
          // values the activity writes into variables.
          builder.AddCustomAttributes(Activity, "Exception", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                                                                    new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: System.Activities.ArgumentDirection.Out));
          builder.AddCustomAttributes(Activity, "ExceptionMessage", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                                                                     new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: System.Activities.ArgumentDirection.Out));

          builder.AddCustomAttributes(Activity, "Result", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                                                                   new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: System.Activities.ArgumentDirection.Out));

      }


    }

}
