/*
 * Attaches designer metadata to the open generic ExecuteWebService activity, so the workflow
 * designer can change its type argument, starts it at JsonObject, and opens a dialog editor for
 * each of its five properties. RegisterMetadata pairs an editor attribute with an editor-arguments
 * attribute for each property and adds the pair to the builder under that property's name. The
 * Parameters editor depends on ServiceOperation: its pre-open hook reads that property from the
 * activity's model item and stops with a message while it is unset, so an operation has to be
 * chosen before parameters can be edited. IsFailed and ResponseContent are bound as output
 * variables.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Metadata;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Json;
using System.Linq;
using System.Windows;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters;
using Valnonex.Workflows.Activities.Design.Properties;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    /// <summary>
    /// Derives from ActivityMetadataBase and supplies Activity itself, unlike the transaction
    /// metadata classes, which take the activity type as a generic argument.
    /// </summary>
    public class ExecuteWebServiceMetadata : ActivityMetadataBase
    {
        #region Public Properties

        /// <summary>
        /// The open generic definition is registered rather than a closed form, so no type argument
        /// is fixed here.
        /// </summary>
        public override Type Activity => typeof(ExecuteWebService<>);

        #endregion

        #region Public Methods

        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            //Dynamic Generic
            var updatableGenericArgFeature = Activator.CreateInstance(Type.GetType("System.Activities.Presentation.FeatureAttribute, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"), Type.GetType("System.Activities.Presentation.UpdatableGenericArgumentsFeature, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35"));
            // The feature attribute is created by reflection from assembly-qualified names. If the
            // FeatureAttribute name does not resolve, Type.GetType yields null and
            // Activator.CreateInstance throws before this line. The as-cast yields null for any
            // result that is not an Attribute.
            builder.AddCustomAttributes(Activity, updatableGenericArgFeature as Attribute);

            // Sets JsonObject as the type argument a newly added activity starts with; the
            // updatable-generic feature registered above lets the user change it afterwards.
            builder.AddCustomAttributes(
                Activity,
                new DefaultTypeArgumentAttribute(typeof(JsonObject)));

            // Service Operation
            var serviceOperation = new Collection<Attribute>
            {
                new EditorAttribute(
                    typeof(ExecuteWebServiceServiceOperationEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute
                {
                    TargetCIs =
                        new List<SchemaObjectDescriptor>
                        {
                            new SchemaObjectDescriptor(
                                Guid.Empty,
                                SchemaObjectType.ReleatedData,
                                "PLSLWebServiceOperationType")
                        },
                    MultiSelect = false,
                    AllowStatic = true,
                    AllowDynamic = false,
                    AllowVariable = false,
                    Filter = string.Empty
                }
            };

            // ServiceOperation accepts only a static choice of a single ReleatedData object named
            // PLSLWebServiceOperationType, with an empty filter; dynamic and variable values are
            // switched off.
            builder.AddCustomAttributes(Activity, "ServiceOperation", serviceOperation.ToArray());

            // Parameters
            var parametersArguments = new Collection<Attribute>
            {
                new EditorAttribute(
                    typeof(ParametersEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new ParametersEditorArgumentsAttribute
                {
                    BeforeCreateEditorWindow = (activityModelItem, value, args) =>
                        
                    {
                        // Of the hook's three parameters, only the activity's model item is read;
                        // the current value and the editor arguments are ignored.
                        var serviceOperationProperty = activityModelItem.Properties["ServiceOperation"];

                        // The null-conditional treats a null property entry the same as an unset
                        // value, so both cases show the ServiceOperationRequired text and make the
                        // hook return false.
                        if (serviceOperationProperty?.Value == null)
                        {
                            var messageBoxText = Resources.ServiceOperationRequired;
                            MessageBox.Show(messageBoxText);
                            return false;
                        }
                        else
                        {
                          // True is reached only once ServiceOperation holds a value, which is the
                          // single condition this hook checks.
                          return true; 
                        }
                    
                     },
                    ParameterTypesProvider = new DataTypesParametersProvider(), 
                    AllowAdd = false,
                    AllowEditName = false,
                    AllowEditType = false,
                    AllowRemove = false
                }
            };

            // With all four Allow flags off, the editor gets no permission to add, rename, retype
            // or remove parameters, and the parameter types come from a new
            // DataTypesParametersProvider.
            builder.AddCustomAttributes(Activity, "Parameters", parametersArguments.ToArray());

            // Service Connection
            var targetCi = new Collection<Attribute>
            {
                new EditorAttribute(
                    typeof(ObjectReferenceEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute
                {
                    TargetCIs =
                        new List<SchemaObjectDescriptor>
                        {
                            new SchemaObjectDescriptor(
                                Guid.Empty,
                                SchemaObjectType.SchemaType,
                                "PDRServiceConnectionClass")
                        },
                    MultiSelect = false,
                    AllowStatic = true,
                    AllowDynamic = true,
                    AllowVariable = true
                }
            };

            // Unlike ServiceOperation, ServiceConnection accepts static, dynamic and variable
            // values, targeting a SchemaType descriptor named PDRServiceConnectionClass; no Filter
            // is set for it.
            builder.AddCustomAttributes(Activity, "ServiceConnection", targetCi.ToArray());

            // Is Failed
            builder.AddCustomAttributes(
                Activity,
                "IsFailed",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));

            // Response Content
            builder.AddCustomAttributes(
                Activity,
                "ResponseContent",
                new EditorAttribute(
                    typeof(VariablesEditor),
                    typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out));
        }

        #endregion
    }
}
