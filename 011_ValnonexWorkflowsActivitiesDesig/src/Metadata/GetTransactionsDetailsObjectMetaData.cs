/*
 * Registers designer editors for the GetTransactionDetailsObject activity: three input properties
 * and three output properties, each bound through a dialog VariablesEditor. Each property's
 * VariablesEditorArgumentsAttribute sets the direction of its variable binding. Property names are
 * given as strings and must match the activity's properties exactly.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.History;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    /// <summary>
    /// Activity is supplied by the ActivityMetadata base class, with GetTransactionDetailsObject as
    /// its type argument.
    /// </summary>
    public class GetTransactionsDetailsObjectMetaData : ActivityMetadata<GetTransactionDetailsObject>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // ObjectReference is bound as a plain In variable through VariablesEditor, not through
            // the ObjectReferenceEditor that GetTransactions uses for its property of the same
            // name.
            builder.AddCustomAttributes(
                this.Activity,
                "ObjectReference",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            builder.AddCustomAttributes(
                this.Activity,
                "TransactionId",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            // PreviousContinuationToken is In and ContinuationToken is Out; both are plain
            // variable bindings, so one variable may be bound to each.
            builder.AddCustomAttributes(
                this.Activity,
                "PreviousContinuationToken",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            // Passing ToArray of this Collection hands the builder the same two attributes as the
            // inline params form used for the other properties.
            var relations = new Collection<Attribute>
            {
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out)
            };

            builder.AddCustomAttributes(this.Activity, "Relations", relations.ToArray());

            // Relations, Attributes and ContinuationToken are the three Out bindings; the three
            // registered before them are In.
            builder.AddCustomAttributes(
                this.Activity,
                "Attributes",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            builder.AddCustomAttributes(
                this.Activity,
                "ContinuationToken",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
        }
    }
}
