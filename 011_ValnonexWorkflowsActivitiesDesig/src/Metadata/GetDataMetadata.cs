/*
 * Chooses the property editors the designer shows for GetData. WhereExpression and
 * SchemaObjectName both use GetDataEditor as an inline value editor. ReloadQuery takes an input
 * variable, and HasResult, NextRowExists and ResultsCount take output variables through the dialog
 * variables editor.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
  public class GetDataMetadata : ActivityMetadata<GetData>
  {
    public override void RegisterMetadata(AttributeTableBuilder builder)
    {
      // PropertyValueEditor rather than DialogPropertyValueEditor, so this editor draws inside the
      // property grid instead of opening a dialog.
      builder.AddCustomAttributes(Activity, "WhereExpression", new EditorAttribute(typeof(GetDataEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)));
      // The only input-direction binding in this class; the other variables editors here default
      // to output.
      builder.AddCustomAttributes(Activity, "ReloadQuery",
                                                      new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                      new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: ArgumentDirection.In));

      // Shares the GetDataEditor type with WhereExpression, registered separately for each
      // property.
      builder.AddCustomAttributes(Activity, "SchemaObjectName", new EditorAttribute(typeof(GetDataEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)));

      // HasResult, NextRowExists and ResultsCount each default to output, so a variable receives
      // the value set by the activity.
      builder.AddCustomAttributes(Activity, "HasResult", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                                 new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: ArgumentDirection.Out));

      builder.AddCustomAttributes(Activity, "NextRowExists", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                                 new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: ArgumentDirection.Out));

      builder.AddCustomAttributes(Activity, "ResultsCount", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                                new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: ArgumentDirection.Out));

    }
  }
}
