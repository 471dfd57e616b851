/*
 * Registers editors for TransformTicketActivity: a schema type lookup for ToType, a single-line,
 * non-localizable text editor for ToTypeWD, and an object reference editor for Ticket that is
 * limited to three activity-type configuration items.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentLookups;
using Valnonex.Workflows.Activities.Common.Data;
using System.Collections.Generic;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class TransformTicketMetadata : ActivityMetadata<TransformTicketActivity>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // With IsMandatory set to false, the ToType lookup may be left empty.
            builder.AddCustomAttributes(Activity, "ToType", new EditorAttribute(
                typeof(LookupEditor), typeof(PropertyValueEditor)),
                new SchemaTypeLookupEditorAttribute
                {
                    IsMandatory = false
                });

            // This is plain text: no localization, a single line and no HTML, in contrast to the
            // multiline HTML editor used for the journal Comments.
            builder.AddCustomAttributes(Activity, "ToTypeWD", new EditorAttribute(
                typeof(LocalizableTextEditor),
                typeof(DialogPropertyValueEditor)),
                new LocalizationTextEditorArgumentsAttribute
                {
                    IsLocalizable = false,
                    IsMultiline = false,
                    IsHtml = false
                });

            // TargetCIs lists the classes a selected ticket may belong to. Each descriptor has an
            // empty Guid and is identified only by its class name.
            builder.AddCustomAttributes(Activity, "Ticket", new EditorAttribute(
                typeof(ObjectReferenceEditor),
                typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute
                {
                    TargetCIs = new List<SchemaObjectDescriptor>()
                    {
                        new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.ConfigurationItem, "SPSActivityTypeTicket"),
                        new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.ConfigurationItem, "SPSActivityTypeIncident"),
                        new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.ConfigurationItem, "SPSActivityTypeServiceRequest")
                    }
                });
            
        }
    }
}
