/*
 * Holds a shared registration of property-grid editors for ticket-style activities. Subclasses
 * such as UpdateTask add their own entries and then call base.RegisterMetadata to pick up these
 * common ones. Reference properties get ObjectReferenceEditor with a
 * RelatedObjectEditorArgumentsAttribute that names the allowed schema classes. Free-text
 * properties get LocalizableTextEditor with per-field length, line, HTML and prefix settings.
 * Fixed-choice properties get PickupValueEditor backed by a pickup class, and Resubmission gets
 * VariablesEditor as an input. Every registration uses the dialog-based value editor base.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.Collections.Generic;
using System.ComponentModel;

using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    /// <summary>
    /// Being abstract, this class is used only through a subclass that fixes T. The inherited
    /// Activity member passed below then names the type on which these property names are looked
    /// up.
    /// </summary>
    public abstract class TicketActivityBaseMetaData<T> : ActivityMetadata<T>
    {
        /// <summary>
        /// The same property-name strings are registered for every subclass. Each activity that
        /// relies on this base is therefore tied to these exact names.
        /// </summary>
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Category is the only reference registration here written as an object initializer.
            // It allows one selection, permits static, dynamic and variable values, and sets
            // ParentExpression to "Parent.ID". Its base and its single target are the same
            // category class.
            builder.AddCustomAttributes(
                Activity,
                "Category",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute
                {
                    BaseCI = new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.ClassType, "SPSScCategoryClassBase"),
                    TargetCIs = new List<SchemaObjectDescriptor>
                    {
                        new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.ClassType, "SPSScCategoryClassBase")
                    },
                    MultiSelect = false,
                    AllowStatic = true,
                    AllowDynamic = true,
                    AllowVariable = true,
                    ParentExpression = "Parent.ID"
                });
            // From SLA on, reference registrations use the positional constructor. The arguments
            // are a base descriptor (null here), the list of target classes and a flag, with the
            // inline comments labelling the first two.
            builder.AddCustomAttributes(
                Activity,
                "SLA",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null, // base CI
                    new List<SchemaObjectDescriptor>{
                        new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.ClassType, "SVCServiceLevelAgreementClassBase")}, // targetCI
                    false));
            // Creator, ResponsibleUser and RelatedUsers all target the user class with a null
            // base. They differ only in their names and in the flag passed last.
            builder.AddCustomAttributes(
                Activity,
                "Creator",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null, // base CI
                    new List<SchemaObjectDescriptor>{
                        new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.ClassType, "SPSUserClassBase")}, // targetCI
                    false));
            // User is the only positional registration in this file with a non-null base
            // descriptor. That base is the same user class as its single target.
            builder.AddCustomAttributes(
                Activity,
                "User",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.ClassType, "SPSUserClassBase"), // base CI
                    new List<SchemaObjectDescriptor>{
                        new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.ClassType, "SPSUserClassBase")}, // targetCI
                    false));
            // ResponsibleUser is registered with exactly the same arguments as Creator; only the
            // property name differs.
            builder.AddCustomAttributes(
                Activity,
                "ResponsibleUser",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null, // base CI
                    new List<SchemaObjectDescriptor>{
                        new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.ClassType, "SPSUserClassBase")}, // targetCI
                    false));
            // ResponsibleRole has the same shape as ResponsibleUser but points at the role class
            // instead of the user class.
            builder.AddCustomAttributes(
                Activity,
                "ResponsibleRole",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null, // base CI
                    new List<SchemaObjectDescriptor>{
                        new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.ClassType, "SPSScRoleClassBase")}, // targetCI
                    false));
            // RelatedUsers matches ResponsibleUser except that its third argument is true. It is
            // the only three-argument reference registration here that passes true.
            builder.AddCustomAttributes(
                Activity,
                "RelatedUsers",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null, // base CI
                    new List<SchemaObjectDescriptor>{
                        new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.ClassType, "SPSUserClassBase")}, // targetCI
                    true));
            // Summary is the only text field here with MaxLength set (255) and the only one with
            // IsMultiline false. The other text fields leave MaxLength at the attribute type's
            // default.
            builder.AddCustomAttributes(
                Activity,
                "Summary",
                new EditorAttribute(
                    typeof(LocalizableTextEditor),
                    typeof(DialogPropertyValueEditor)),
                new LocalizationTextEditorArgumentsAttribute
                {
                    MaxLength = 255,
                    IsLocalizable = false,
                    IsMultiline = false,
                    IsHtml = true,
                    Prefix = "TSPS"
                });
            // Solution, Description and JournalEntry use identical text settings: not localizable,
            // multiline, HTML. They differ only in their Prefix strings, which are distinct across
            // all four text fields.
            builder.AddCustomAttributes(
                Activity,
                "Solution",
                    new EditorAttribute(
                    typeof(LocalizableTextEditor),
                    typeof(DialogPropertyValueEditor)),
                new LocalizationTextEditorArgumentsAttribute
                {
                    IsLocalizable = false,
                    IsMultiline = true,
                    IsHtml = true,
                    Prefix = "TSOPS"
                });
            // Description is configured exactly like Solution apart from its prefix.
            builder.AddCustomAttributes(
                Activity,
                "Description",
                    new EditorAttribute(
                    typeof(LocalizableTextEditor),
                    typeof(DialogPropertyValueEditor)),
                new LocalizationTextEditorArgumentsAttribute
                {
                    IsLocalizable = false,
                    IsMultiline = true,
                    IsHtml = true,
                    Prefix = "TDPS"
                });
            // Priority's pickup class exposes its value and display columns as "Priority" and
            // "Description". TaskType below uses "Value" and "DisplayString", so column names are
            // set per pickup class rather than shared.
            builder.AddCustomAttributes(
                Activity,
                "Priority",
                new EditorAttribute(
                    typeof(PickupValueEditor),
                    typeof(DialogPropertyValueEditor)),
                new PickupEditorArgumentsAttribute
                {
                    AllowStatic = true,
                    AllowVariable = true,
                    MultiSelect = false,
                    PickupClassName = "SPSActivityPickupPriority",
                    ValueColumnName = "Priority",
                    DisplayStringColumnName = "Description"
                });
            // RelatedTopics, RelatedSimpleServiceForms and Bookings use the four-argument
            // constructor, passing true and then false after the target list.
            builder.AddCustomAttributes(
                Activity,
                "RelatedTopics",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null, // base CI
                    new List<SchemaObjectDescriptor>{
                        new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.ClassType, "SPSCommonClassBase")}, // targetCI
                    true,
                    false));
            // This entry uses the same four-argument form as RelatedTopics, targeting the service
            // form class.
            builder.AddCustomAttributes(
                Activity,
                "RelatedSimpleServiceForms",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null, // base CI
                    new List<SchemaObjectDescriptor>{
                        new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.ClassType, "SvcServiceFormBase")}, // targetCI
                    true,
                    false));
            // Bookings targets the service booking class with the same trailing true and false as
            // the two entries above.
            builder.AddCustomAttributes(
                Activity,
                "Bookings",
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute(
                    null, // base CI
                    new List<SchemaObjectDescriptor>{
                        new SchemaObjectDescriptor(System.Guid.Empty, SchemaObjectType.ClassType, "SVCServiceBookingClassBase")}, // targetCI
                    true,
                    false));
            // JournalEntry repeats the Solution and Description text settings with its own prefix.
            builder.AddCustomAttributes(
                Activity,
                "JournalEntry",
                 new EditorAttribute(
                    typeof(LocalizableTextEditor),
                    typeof(DialogPropertyValueEditor)),
                 new LocalizationTextEditorArgumentsAttribute
                 {
                     IsLocalizable = false,
                     IsMultiline = true,
                     IsHtml = true,
                     Prefix = "TJPS"
                 });
            // Resubmission is the only property here using VariablesEditor. It is registered with
            // ArgumentDirection.In, so it is bound as an input variable rather than chosen as an
            // object reference or pickup value.
            builder.AddCustomAttributes(
                Activity,
                "Resubmission",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.In));
            // TaskType allows static and variable values with a single selection, the same flags
            // as Priority. It uses a different pickup class and the "Value" and "DisplayString"
            // columns.
            builder.AddCustomAttributes(
                Activity,
                "TaskType",
                new EditorAttribute(
                    typeof(PickupValueEditor),
                    typeof(DialogPropertyValueEditor)),
                new PickupEditorArgumentsAttribute
                {
                    AllowStatic = true,
                    AllowVariable = true,
                    MultiSelect = false,
                    PickupClassName = "SVMTaskPickupTypeOfTask",
                    ValueColumnName = "Value",
                    DisplayStringColumnName = "DisplayString"
                });
            // NotificationMode leaves ValueColumnName and DisplayStringColumnName unset, so those
            // two properties keep whatever defaults the attribute type gives them.
            builder.AddCustomAttributes(
                Activity,
                "NotificationMode",
                new EditorAttribute(
                    typeof(PickupValueEditor),
                    typeof(DialogPropertyValueEditor)),
                new PickupEditorArgumentsAttribute
                {
                    AllowStatic = true,
                    AllowVariable = true,
                    MultiSelect = false,
                    PickupClassName = "SVMIncidentPickupSendNotifications"
                });
        }
    }
}
