/*
 * Sets up property editors for workflow-running activities. RunWorkflowBase<T> registers the
 * shared ones for any activity type T: a dynamic argument dictionary for Arguments, a multi-select
 * related-object editor for RelatedObjects, and output variable editors for IsFailed and
 * ErrorMessage. RunWorkflowMetadata adds a single-select Workflow picker for RunWorkflow and then
 * calls the base registration.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using System.Collections.Generic;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
  public class RunWorkflowMetadata : RunWorkflowBase<RunWorkflow>
  {
    public override void RegisterMetadata(AttributeTableBuilder builder)
    {
      // Workflow accepts one static pick or a variable, never a dynamic reference. The picker is
      // limited to the single target class named here and to rows passing the filter on component
      // type 4 or 8.
      builder.AddCustomAttributes(Activity, "Workflow",
      new EditorAttribute(typeof(RunWorkflowObjectReferenceEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
      new RelatedObjectEditorArgumentsAttribute
      {
        TargetCIs = new List<SchemaObjectDescriptor>
        {
          new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.Class, "PLSLXamlComponentType")
        },
        MultiSelect = false,
        AllowStatic = true,
        AllowDynamic = false,
        AllowVariable = true,
        Filter = "RelatedPLSLComponentClassBase.Type in (4, 8)",
      });
      // Base registration runs after the Workflow attribute, adding the shared editors on the same
      // activity type.
      base.RegisterMetadata(builder);
    }
  }

  public class RunWorkflowBase<T> : ActivityMetadata<T>
  {
    public override void RegisterMetadata(AttributeTableBuilder builder)
    {
      builder.AddCustomAttributes(Activity, "Arguments", new EditorAttribute(typeof(DynamicArgumentDictionaryEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)));


      // RelatedObjects allows dynamic references and variables but no static picks, with several
      // entries allowed.
      builder.AddCustomAttributes(Activity, "RelatedObjects", new EditorAttribute(typeof(ObjectReferenceEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                              new RelatedObjectEditorArgumentsAttribute
                                                              {
                                                                AllowDynamic = true,
                                                                AllowVariable = true,
                                                                MultiSelect = true,
                                                                AllowStatic = false
                                                              });

      // IsFailed and ErrorMessage default to output, so each is bound to a variable the activity
      // writes.
      builder.AddCustomAttributes(Activity, "IsFailed", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                        new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: System.Activities.ArgumentDirection.Out));

      builder.AddCustomAttributes(Activity, "ErrorMessage", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                            new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: System.Activities.ArgumentDirection.Out));
    }
  }
}
