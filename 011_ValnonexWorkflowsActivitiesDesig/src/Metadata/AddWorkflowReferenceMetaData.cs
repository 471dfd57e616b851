/*
 * Registers designer editors for the AddWorkflowReference activity. RelationType is picked as a
 * single static value from a relation-type pickup list, and ReferenceObjectIds is chosen with the
 * object reference editor, which allows several objects but no static value.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.ArgumentLookups;
using System.Activities.Presentation.PropertyEditing;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class AddWorkflowReferenceMetadata : ActivityMetadata<AddWorkflowReference>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Only a fixed pickup value is accepted: variables and expressions are turned off and
            // only one value can be picked. Value is stored and DisplayString is shown.
            builder.AddCustomAttributes(Activity, "RelationType", new EditorAttribute(
                    typeof(PickupValueEditor), typeof(DialogPropertyValueEditor)),
                    new PickupEditorArgumentsAttribute
                    {
                        AllowExpression = false,
                        AllowStatic = true,
                        AllowVariable = false,
                        DisplayStringColumnName = "DisplayString",
                        MultiSelect = false,
                        PickupClassName = StaticPickupList.PLSLProcessPickupRelationType,
                        ValueColumnName = "Value"
                    });

            // This uses the initializer form; unlike the other object editors in these files, no
            // target classes are given, only multi-select on and static values off.
            builder.AddCustomAttributes(Activity, "ReferenceObjectIds", new EditorAttribute(
                    typeof(ObjectReferenceEditor), typeof(DialogPropertyValueEditor)),
                    new RelatedObjectEditorArgumentsAttribute
                    {
                        MultiSelect = true,
                        AllowStatic = false,
                    });
        }
    }
}
