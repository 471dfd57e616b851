/*
 * Registers designer editors for the GetTransactionDetailsAttribute activity: five input
 * properties and three output properties, each bound through a dialog VariablesEditor. The
 * VariablesEditorArgumentsAttribute on each property sets whether its bound variable flows into
 * the activity or out of it. Property names are matched as strings, so an activity property that
 * is renamed would lose its editor unless it is renamed here too.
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
    /// Activity comes from the ActivityMetadata base class, with GetTransactionDetailsAttribute as
    /// its type argument.
    /// </summary>
    public class GetTransactionsDetailsAttributeMetaData : ActivityMetadata<GetTransactionDetailsAttribute>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // The first five registrations are In bindings that feed values into the activity; the
            // last three are Out.
            builder.AddCustomAttributes(
                this.Activity,
                "SchemaTypeId",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            builder.AddCustomAttributes(
                this.Activity,
                "Attribute",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            // From and Until get identical, separate registrations; no ordering or range between
            // the two is checked here.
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

            // PreviousContinuationToken is In while ContinuationToken is Out; both are plain
            // variable bindings, so one variable can be bound to both.
            builder.AddCustomAttributes(
                this.Activity,
                "PreviousContinuationToken",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            // Building a Collection and passing its ToArray result gives the builder the same two
            // attributes as the inline params form used for the other properties.
            var relations = new Collection<Attribute>
            {
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out)
            };

            builder.AddCustomAttributes(this.Activity, "Relations", relations.ToArray());

            // Attributes is an output here, whereas GetTransactions registers a property of the
            // same name as an input.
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
