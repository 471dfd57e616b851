/*
 * Extends the create-operation metadata for CreateChange. After the base registration adds its
 * attributes, the Change property gets a dialog variables editor that allows variables and
 * defaults to an output argument.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
  public class CreateChangeMetadata : CreateOperationMetadata<CreateChange>
  {
    public override void RegisterMetadata(AttributeTableBuilder builder)
    {
      base.RegisterMetadata(builder);
      builder.AddCustomAttributes(Activity, "Change", new EditorAttribute(typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                                                                                                  new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: ArgumentDirection.Out));
    }
  }
}
