/*
 * Gives the ConfigAttribute property of GetGlobalConfiguration a dialog attribute editor. Its
 * arguments attribute carries an attribute-kind schema descriptor built from the name
 * SPSGlobalConfigurationType, which the editor receives with every use of this property.
 */
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;
using Valnonex.Workflows.Activities.Common.Data;
using System;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
  public class GetGlobalConfigurationMetaData : ActivityMetadata<GetGlobalConfiguration>
  {
    public override void RegisterMetadata(AttributeTableBuilder builder)
    {
      builder.AddCustomAttributes(Activity, "ConfigAttribute", new EditorAttribute(typeof(ObjectAttributeEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                                                               new ObjectAttributeEditorArgumentsAttribute(new SchemaObjectDescriptor(Guid.Empty, SchemaObjectType.Attribute, "SPSGlobalConfigurationType")));
    }

  }
}
