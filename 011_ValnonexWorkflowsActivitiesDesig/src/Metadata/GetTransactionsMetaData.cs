/*
 * Registers designer editors for the GetTransactions activity. ObjectReference gets an
 * object-picker dialog, configured through a RelatedObjectEditorArgumentsAttribute. The other
 * eight properties are bound to variables through a dialog VariablesEditor, each with a direction.
 * Property names are matched as strings, so they must stay in step with the activity's property
 * names.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Collections.Generic;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.History;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    /// <summary>
    /// Activity is provided by the ActivityMetadata base class, with GetTransactions as its type
    /// argument.
    /// </summary>
    public class GetTransactionsMetaData : ActivityMetadata<GetTransactions>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // ObjectReference uses the object picker instead of a plain variable. Static values
            // are off, dynamic values and variables are allowed, only one object can be picked,
            // and relations are hidden. The (string)null cast picks the string-taking
            // SchemaObjectDescriptor overload, so the single ReleatedData target is created with a
            // null name.
            builder.AddCustomAttributes(
                this.Activity,
                "ObjectReference",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute
                {
                    AllowVariable = true,
                    IsInactive = false,
                    AllowStatic = false,
                    AllowDynamic = true,
                    MultiSelect = false,
                    HideRelatons = true,
                    ShowRelatedDataDefinitions = false,
                    IsDynamicAddExpressionEnabled = true,
                    IsDynamicReletedObjectsEnabled = true,
                    TargetCIs = new List<SchemaObjectDescriptor> { new SchemaObjectDescriptor(SchemaObjectType.ReleatedData, (string)null) }
                });
            // SchemaTypeId, From and Until are In variable bindings, registered the same way as in
            // the transaction-details metadata classes.
            builder.AddCustomAttributes(
                this.Activity, 
                "SchemaTypeId", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)), 
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));
            builder.AddCustomAttributes(
                this.Activity,
                "From", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)), 
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));
            // Until passes an explicit Attribute array, which the params parameter receives
            // exactly as the inline form used by the neighbouring calls.
            builder.AddCustomAttributes(
                this.Activity,
                "Until",
                new Attribute[]
                {
                    new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In)
                });
            // UserId and TransactionTypeId are further In variable bindings; no value range is
            // attached to them here.
            builder.AddCustomAttributes(
                this.Activity,
                "UserId", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)), new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));
            builder.AddCustomAttributes(
                this.Activity,
                "TransactionTypeId", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)), new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));
            // Attributes is an In binding here, while the transaction-details activities register
            // Attributes as Out.
            builder.AddCustomAttributes(
                this.Activity,
                "Attributes", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)), new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));
            // PreviousContinuationToken is In and ContinuationToken is Out, both plain variable
            // bindings, so the same variable can be bound to both.
            builder.AddCustomAttributes(
                this.Activity,
                "PreviousContinuationToken", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)), new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));
            // Transactions and ContinuationToken are the only Out bindings; every other
            // VariablesEditor property of this activity is In.
            builder.AddCustomAttributes(
                this.Activity,
                "Transactions", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)), new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
            builder.AddCustomAttributes(
                this.Activity,
                "ContinuationToken", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)), new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
        }
    }
}
