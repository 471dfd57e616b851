/*
 * Registers object reference editors for the ComplianceRule and ContextObjects properties of
 * TriggerComplianceRule. The rule picker is limited to one configuration item class and a where
 * expression, while the context picker names no class.
 */
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using System.Activities.Presentation.PropertyEditing;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Common.Data;
using System.Collections.Generic;
using System;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class TriggerComplianceRuleMetadata : ActivityMetadata<TriggerComplianceRule>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Candidates are compliance-rule items, narrowed further by the ConditionType where
            // expression passed to the editor. The positional flags differ from those used for
            // ContextObjects.
            builder.AddCustomAttributes(Activity, "ComplianceRule", new EditorAttribute(
                typeof(ObjectReferenceEditor),
                typeof(PropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null,
                    new List<SchemaObjectDescriptor>()
                    {
                        new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.ConfigurationItem, "SPSComplianceRuleType")
                    },
                    true, true, false, false, false,
                    "RelatedSPSComplianceRuleClassBase.ConditionType = 6",
                    false, true, null, true));

            // The single descriptor passes null as the class name, unlike the empty string or
            // class names used elsewhere. The remaining arguments match the Object property of
            // AddJournalEntry except for the first and third flags.
            builder.AddCustomAttributes(Activity, "ContextObjects", new EditorAttribute(
               typeof(ObjectReferenceEditor),
               typeof(PropertyValueEditor)),
               new RelatedObjectEditorArgumentsAttribute(
                   null,
                   new List<SchemaObjectDescriptor>()
                   {
                        new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.ConfigurationItem, null)
                   },
                   true, false, true, true, true,
                   string.Empty,
                   false, true, null, true));
        }
    }
}
