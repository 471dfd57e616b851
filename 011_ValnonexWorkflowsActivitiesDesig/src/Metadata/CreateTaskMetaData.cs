/*
 * Extends the ticket activity metadata for CreateTask with two dialog editors, added after the
 * base registration. Task gets a variables editor defaulting to an output argument. Status gets a
 * pickup editor that allows static values or a variable but only one selection.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
  public class CreateTaskMetaData : TicketActivityBaseMetaData<CreateTask>
  {
    public override void RegisterMetadata(AttributeTableBuilder builder)
    {
      base.RegisterMetadata(builder);
      builder.AddCustomAttributes(Activity, "Task", new EditorAttribute(typeof(VariablesEditor), typeof(DialogPropertyValueEditor)),
                                                                                            new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: ArgumentDirection.Out));

      // The pickup reads the named pickup class, stores the Value column and shows DisplayString.
      // The filter keeps StateGroup 7 and drops Values 203 and 204, so changing these strings
      // changes which entries can be picked.
      builder.AddCustomAttributes(Activity, "Status", new EditorAttribute(typeof(PickupValueEditor), typeof(DialogPropertyValueEditor)),
                                                        new PickupEditorArgumentsAttribute
                                                        {
                                                          AllowStatic = true,
                                                          AllowVariable = true,
                                                          MultiSelect = false,
                                                          PickupClassName = "SPSCommonPickupObjectStatus",
                                                          ValueColumnName = "Value",
                                                          DisplayStringColumnName = "DisplayString",
                                                          Filter = "StateGroup = 7 AND Value <> 204 AND Value <> 203",
                                                        });
    }
  }
}
