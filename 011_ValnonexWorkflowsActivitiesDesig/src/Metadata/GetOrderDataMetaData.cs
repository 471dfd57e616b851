/*
 * Configures the workflow designer's property grid for the GetOrderData activity by handing
 * attributes to an AttributeTableBuilder, one call per property, each keyed by the property's name
 * as a string. Every property gets the same pair of attributes. The first is an EditorAttribute
 * naming VariablesEditor with the dialog-based value editor as its base, so the grid shows a
 * button that opens a dialog. The second is a VariablesEditorArgumentsAttribute carrying true and
 * an argument direction. ServiceBookingId is the only property registered with direction In; every
 * other property is registered with Out.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;

using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    /// <summary>
    /// The inherited Activity member passed as the first argument of each call below is the type
    /// whose named members receive the attributes. The generic argument fixes that to GetOrderData.
    /// </summary>
    public class GetOrderDataMetaData : ActivityMetadata<GetOrderData>
    {
        /// <summary>
        /// Only adds entries to the builder and reads no other state. The property names are plain
        /// strings, so the compiler cannot catch a mismatch between them and GetOrderData's actual
        /// property names after a rename.
        /// </summary>
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Input
            builder.AddCustomAttributes(
                    this.Activity,
                    "ServiceBookingId",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));

            // Output
            builder.AddCustomAttributes(
                    this.Activity,
                    "Order",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            // From here on each block repeats the Order registration exactly, changing only the
            // property name. A new output field needs another block of this same shape with its
            // own name.
            builder.AddCustomAttributes(
                    this.Activity,
                    "TypeOfOrder",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            // This Status belongs to GetOrderData. UpdateChange and UpdateTask register their own
            // Status with pickup editors, and the entries do not clash because each call is keyed
            // by a different activity type.
            builder.AddCustomAttributes(
                    this.Activity,
                    "Status",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
            // The editor choice does not vary with what the property holds: this date-named field
            // gets the same VariablesEditor setup as the text-named fields around it.
            builder.AddCustomAttributes(
                    this.Activity,
                    "SubmittedDate",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
            // RequestorName and Requestor below are separate members, so each needs its own call;
            // registering one attaches nothing to the other.
            builder.AddCustomAttributes(
                    this.Activity,
                    "RequestorName",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            // ArgumentDirection.Out is the System.Activities value for data that flows out of an
            // activity. Passing it tells the variables editor to treat this binding as an output,
            // as for every entry after ServiceBookingId.
            builder.AddCustomAttributes(
                    this.Activity,
                    "ServiceName",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            // Requestor is registered with arguments identical to RequestorName; only the member
            // name differs.
            builder.AddCustomAttributes(
                    this.Activity,
                    "Requestor",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            // Same pattern as the requestor pair: a name field here and the Recipient field in the
            // next call, each registered on its own.
            builder.AddCustomAttributes(
                    this.Activity,
                    "RecipientName",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            // Recipient gets exactly the same arguments as RecipientName above.
            builder.AddCustomAttributes(
                    this.Activity,
                    "Recipient",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            // CostCenter is another output binding with nothing specific to its content in the
            // registration.
            builder.AddCustomAttributes(
                    this.Activity,
                    "CostCenter",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            // "Comment" is the name of a property on GetOrderData, matched like every other string
            // here; it has nothing to do with code comments.
            builder.AddCustomAttributes(
                    this.Activity,
                    "Comment",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            // The Delivery-prefixed names that follow belong together by name, but the builder
            // attaches attributes per member, so each still needs a separate call.
            builder.AddCustomAttributes(
                    this.Activity,
                    "DeliveryRecipient",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            // DeliveryLocation is registered independently of the street, zip code, city and
            // country fields that follow.
            builder.AddCustomAttributes(
                    this.Activity,
                    "DeliveryLocation",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            // The address is split into street, zip code, city and country, each registered
            // separately. A workflow can therefore bind every part to its own variable.
            builder.AddCustomAttributes(
                    this.Activity,
                    "DeliveryAddressStreet",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
            // The zip code uses the same output variable editor as the other address parts; no
            // format or length setting is passed here.
            builder.AddCustomAttributes(
                    this.Activity,
                    "DeliveryAddressZipCode",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
            // The city part of the address, registered with the same arguments as its neighbours.
            builder.AddCustomAttributes(
                    this.Activity,
                    "DeliveryAddressCity",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
            // The country is the last of the four address parts.
            builder.AddCustomAttributes(
                    this.Activity,
                    "DeliveryAddressCountry",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
            // ServiceForm, ServiceBookingForm and OrderForm are three distinct members, each
            // registered with identical editor arguments.
            builder.AddCustomAttributes(
                    this.Activity,
                    "ServiceForm",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
            // ServiceBookingForm is distinct from the ServiceBookingId input at the top. That
            // input is the only In registration; this one is an output.
            builder.AddCustomAttributes(
                    this.Activity,
                    "ServiceBookingForm",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
            // OrderForm is registered with the same arguments as the two form fields before it.
            builder.AddCustomAttributes(
                    this.Activity,
                    "OrderForm",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
            // This is the last registration. This override does not call base.RegisterMetadata,
            // unlike the UpdateTask and UpdateChange overrides, so this method adds only the
            // entries written here.
            builder.AddCustomAttributes(
                    this.Activity,
                    "OrderTotalAmount",
                    new System.ComponentModel.EditorAttribute(
                        typeof(VariablesEditor),
                        typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                    new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
        }
    }
}
