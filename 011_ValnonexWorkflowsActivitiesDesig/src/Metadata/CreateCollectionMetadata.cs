/*
 * Registers design-time metadata for the open generic CreateCollection activity. It finds a
 * feature attribute type and a feature type in the workflow presentation assembly by name, then
 * attaches them so the generic argument can be changed in the designer. It also sets Guid as the
 * default type argument and gives the Collection property a variable-picking dialog for output.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.ComponentModel;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.EditorArguments;

namespace Valnonex.Workflows.Activities.Design.Metadata
{
    public class CreateCollectionMetadata : ActivityMetadata<Activity>
    {
        public override void RegisterMetadata(AttributeTableBuilder builder)
        {
            // The attribute and feature types are looked up by assembly-qualified name at run time
            // rather than through a compile-time typeof.
            Type featureAttributeType = Type.GetType("System.Activities.Presentation.FeatureAttribute, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
            Type featureType = Type.GetType("System.Activities.Presentation.UpdatableGenericArgumentsFeature, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");

            // Activator passes featureType as the attribute's single constructor argument, so the
            // attribute is tied to that feature type.
            builder.AddCustomAttributes(typeof(CreateCollection<>), Activator.CreateInstance(featureAttributeType, featureType) as Attribute);
            // A newly dropped CreateCollection with no chosen type argument starts as
            // CreateCollection<Guid>.
            builder.AddCustomAttributes(typeof(CreateCollection<>),
                new System.Activities.Presentation.DefaultTypeArgumentAttribute(typeof(Guid)));
            
            // Collection is edited in a dialog that offers workflow variables, restricted to
            // output direction.
            builder.AddCustomAttributes(typeof (CreateCollection<>), "Collection", 
                new EditorAttribute(typeof(VariablesEditor), typeof(System.Activities.Presentation.PropertyEditing.DialogPropertyValueEditor)),
                new VariablesEditorArgumentsAttribute(true, ArgumentDirection.Out)
                );
        }
    }
}
