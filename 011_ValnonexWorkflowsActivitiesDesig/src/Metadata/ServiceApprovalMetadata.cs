/*
 * Chooses the property editors the designer shows for ServiceApprovalActivity. The three
 * decision-maker properties use the object reference editor, each restricted to one possible
 * reference type and allowing multiple selections. The custom form properties use the same editor
 * with target lists instead. ApprovalTaskIds and BookingObjectIds use the variables editor, and
 * ProcessStep uses a visualization step editor. All reference and step editors are inline
 * PropertyValueEditors, while the two variables editors open as dialogs.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Approval;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
  public class ServiceApprovalMetadata : ActivityMetadata<ServiceApprovalActivity>
  {
    public override void RegisterMetadata(AttributeTableBuilder builder)
    {
      // DecisionMakers and DecisionMakerRoles share the same request context and allow dynamic,
      // static and variable references, scripting and multiple selections. They differ only in the
      // reference type: an attribute descriptor for one and a class descriptor for the other.
      builder.AddCustomAttributes(Activity, "DecisionMakers",
                                      new EditorAttribute(typeof(ObjectReferenceEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)),
                                      new RelatedObjectEditorArgumentsAttribute(requestContext: new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, "SVCServiceBookingType"),
                                                                                possibleReferenceTypes: new System.Collections.Generic.List<SchemaObjectDescriptor> { new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Attribute, "SPSUserClassBase") },
                                                                                allowDynamic : true, allowStatic: true, allowVariable: true, isScriptable: true, multiSelect: true));

      builder.AddCustomAttributes(Activity, "DecisionMakerRoles",
                                new EditorAttribute(typeof(ObjectReferenceEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)),
                                new RelatedObjectEditorArgumentsAttribute(requestContext: new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, "SVCServiceBookingType"),
                                                                          possibleReferenceTypes: new System.Collections.Generic.List<SchemaObjectDescriptor> { new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, "SPSSecurityTypeRole") },
                                                                          allowDynamic: true, allowStatic: true, allowVariable: true, isScriptable: true, multiSelect: true));

      // No request context here, and dynamic references are turned off; only static picks or
      // variables of the one class descriptor named here are accepted.
      builder.AddCustomAttributes(Activity, "DecisionMakerProfile",
                               new EditorAttribute(typeof(ObjectReferenceEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)),
                               new RelatedObjectEditorArgumentsAttribute(requestContext: null,
                                                                         possibleReferenceTypes: new System.Collections.Generic.List<SchemaObjectDescriptor> { new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Class, "SVCDecisionMakerGroupType") },
                                                                         allowDynamic: false, allowStatic: true, allowVariable: true, isScriptable: true, multiSelect: true));
      
      // TargetCIs is an empty list, so no target is named for this editor, unlike CustomFormUX
      // below.
      builder.AddCustomAttributes(Activity, "CustomFormPage", new EditorAttribute(typeof(ObjectReferenceEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)),
                         new RelatedObjectEditorArgumentsAttribute
                         {
                           AllowDynamic = true,
                           AllowStatic  = true,
                           AllowVariable = true,
                           TargetCIs = new System.Collections.Generic.List<SchemaObjectDescriptor>()
                         });

      // Uses the descriptor constructor without a Guid, naming one attribute as the only target.
      builder.AddCustomAttributes(Activity, "CustomFormUX", new EditorAttribute(typeof(ObjectReferenceEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)),
                                                            new RelatedObjectEditorArgumentsAttribute
                                                            {
                                                              AllowDynamic = true,
                                                              AllowStatic = true,
                                                              AllowVariable = true,
                                                              TargetCIs = new System.Collections.Generic.List<SchemaObjectDescriptor> { new SchemaObjectDescriptor(SchemaObjectType.Attribute, "PDRContentWidgetTemplateView") }
                                                            });

      // Output direction, so the value flows from the activity into the bound variable.
      builder.AddCustomAttributes(Activity, "ApprovalTaskIds", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                           new VariablesEditorArgumentsAttribute(allowVariables: true, defaultArugment: ArgumentDirection.Out));

      // Inline visualization step editor with no arguments attribute.
      builder.AddCustomAttributes(Activity, "ProcessStep", new EditorAttribute(typeof(VisualizationStepEditor), typeof(System.Activities.Presentation.PropertyEditing.PropertyValueEditor)));


      // The only input-direction variables editor in this class, and the only one in these classes
      // registered with allowVariables false.
      builder.AddCustomAttributes(Activity, "BookingObjectIds", new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                                 new VariablesEditorArgumentsAttribute(allowVariables: false, defaultArugment: ArgumentDirection.In));

    }



  }
}
