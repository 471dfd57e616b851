/*
 * Registers designer editors for the GetTransactionDetailsCi activity: five input properties and
 * three output properties, each bound to a variable through a dialog VariablesEditor. The
 * direction in each VariablesEditorArgumentsAttribute sets whether the variable feeds the activity
 * or receives from it. The registrations match the GetTransactionDetailsAttribute metadata, except
 * that ChangeType takes the place of Attribute. Property names are plain strings, so they must
 * match the activity's property names exactly.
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
    /// Activity is taken from the ActivityMetadata base class, with GetTransactionDetailsCi as its
    /// type argument.
    /// </summary>
    public class GetTransactionsDetailsCiMetaData : ActivityMetadata<GetTransactionDetailsCi>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // SchemaTypeId opens the In group of five properties; everything registered before
            // Relations is an input.
            builder.AddCustomAttributes(
                this.Activity,
                "SchemaTypeId",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            // From and Until are registered separately with the same attributes; nothing here
            // relates one to the other.
            builder.AddCustomAttributes(
                this.Activity,
                "From",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            builder.AddCustomAttributes(
                this.Activity,
                "Until",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            // ChangeType is an In variable binding like the others; no list of allowed values is
            // attached at this level.
            builder.AddCustomAttributes(
                this.Activity,
                "ChangeType",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            // PreviousContinuationToken is In and ContinuationToken is Out, both plain variable
            // bindings, so the same variable may be bound to each.
            builder.AddCustomAttributes(
                this.Activity,
                "PreviousContinuationToken",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            // The Collection-then-ToArray form gives the builder the same pair of attributes that
            // the inline params calls pass directly.
            var relations = new Collection<Attribute>
            {
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out)
            };

            builder.AddCustomAttributes(this.Activity, "Relations", relations.ToArray());

            // Attributes is an Out binding here, while GetTransactions registers its own
            // Attributes property as In.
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
