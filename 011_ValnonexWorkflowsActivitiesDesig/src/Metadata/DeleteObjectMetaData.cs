/*
 * Sets up the DeleteObject activity's design-time editors: a multi-select object-reference dialog
 * for the objects to remove and an optional schema type lookup. Unlike the create and update
 * metadata, no change handlers link the two, so picking or clearing a SchemaType leaves
 * ObjectReferences untouched.
 */
using Valnonex.Data.Asql;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Data;
using Valnonex.Workflows.Activities.Design.ArgumentLookups;
using Valnonex.Workflows.Activities.Design.Properties;
using Valnonex.Workflows.Activities.Design.Services;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using System.Windows;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    /// <summary>
    /// Meta data for the <see cref="DeleteObject"/> activity.
    /// </summary>
    public class DeleteObjectMetaData : DataObjectMetaData<DeleteObject>
    {
        #region Public Methods and Operators

        /// <summary>
        /// Registers all the remaining metadata for this activity (which has not been registered previously).
        /// </summary>
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // Both names must match the activity's properties for the attributes below to attach.
            const string ObjectReferencesPropertyName = "ObjectReferences";
            const string SchemaTypePropertyName = "SchemaType";

            // The target list holds a single Class descriptor with a null name. No handler
            // replaces that list, so it stays as registered. MultiSelect permits several
            // references in one argument.
            builder.AddCustomAttributes(
                this.Activity,
                ObjectReferencesPropertyName,
                new EditorAttribute(typeof(ObjectReferenceEditor), typeof(DialogPropertyValueEditor)),
                new RelatedObjectEditorArgumentsAttribute
                    {
                        AllowDynamic = true,
                        AllowStatic = false,
                        IsInactive = false,
                        ShowRelatedDataDefinitions = false,
                        MultiSelect = true,
                        HideRelatons = true,
                        TargetCIs =
                            new System.Collections.Generic.List<SchemaObjectDescriptor>
                                {
                                    new SchemaObjectDescriptor(
                                        SchemaObjectType.Class,
                                        null)
                                },
                        IsDynamicAddExpressionEnabled = true,
                        IsDynamicReletedObjectsEnabled = true
                    });

            // IsMandatory false makes the schema type optional here, whereas CreateObject and
            // UpdateObject set it to true.
            builder.AddCustomAttributes(
                this.Activity,
                SchemaTypePropertyName,
                new EditorAttribute(typeof(LookupEditor), typeof(PropertyValueEditor)),
                new SchemaTypeLookupEditorAttribute
                    {
                        IsMandatory = false
                    });
        }

        #endregion
    }
}
