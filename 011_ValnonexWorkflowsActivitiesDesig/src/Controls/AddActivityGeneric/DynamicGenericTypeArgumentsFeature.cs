/*
 * Adds one browsable designer property per generic type argument of the target activity type, each
 * named "Type of " plus the matching supplied name, with "Key" and "Value" as the default names.
 * Reading such a property returns that argument from the item's current type. Writing it builds a
 * new closed generic type, creates a fresh activity of that type and morphs the model item into
 * it. InitializeInternal throws unless there are exactly as many names as the target type has
 * generic arguments.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using Valnonex.Workflows.Activities.Common.Features;

namespace Valnonex.Workflows.Activities.Design.Controls.AddActivityGeneric
{
    internal class DynamicGenericTypeArgumentsFeature : Feature
    {
        private readonly string[] _typeArgumentNames;

        public DynamicGenericTypeArgumentsFeature()
            : this("Key", "Value")
        {
        }
        
        public DynamicGenericTypeArgumentsFeature(params string[] typeArgumentNames)
        {
            if (typeArgumentNames == null)
            {
                throw new ArgumentNullException("typeArgumentNames");
            }

            _typeArgumentNames = typeArgumentNames;
        }

        protected override void InitializeInternal()
        {
            if (TargetType.GetGenericArguments().Length != _typeArgumentNames.Length)
            {
                throw new InvalidOperationException(
                    "Unexpected number of target type generic arguments.");
            }

            AttachedPropertiesService attachedPropertiesService = 
                EditingContext.Services.GetService<AttachedPropertiesService>();

            for (int i = 0; i < _typeArgumentNames.Length; i++)
            {
                // Each lambda needs its own copy of the index. The for variable is shared across
                // iterations, so capturing it directly would make every getter and setter see the
                // final value, which is Length and out of range.
                int index = i;

                attachedPropertiesService.AddProperty(new AttachedProperty<Type>
                {
                    IsBrowsable = true,
                    Name = "Type of " + _typeArgumentNames[index],

                    Getter = m => GetTypeArgument(m, index),
                    Setter = (m, v) => SetTypeArguments(m, index, v),

                    OwnerType = TargetType
                });
            }
        }

        private static Type GetTypeArgument(ModelItem mi, int index)
        {
            Type[] typeArguments = mi.ItemType.GetGenericArguments();
            return typeArguments[index];
        }

        private static void SetTypeArguments(ModelItem mi, int index, Type value)
        {
            Type[] typeArguments = mi.ItemType.GetGenericArguments();
            // Only the local array changes. The type is rebuilt from it below, so for a type
            // X<string,int>, setting index 1 to bool yields X<string,bool>.
            typeArguments[index] = value;

            var type = mi.ItemType.GetGenericTypeDefinition().MakeGenericType(typeArguments);
            // A new instance of the rebuilt type supplies the default values for the item that
            // replaces the old one.
            var host = Activator.CreateInstance(type) as Activity;
            var item = ModelFactory.CreateItem(mi.GetEditingContext(), host);

            // The new item first replaces the old one in the tree, and then matching property
            // values are carried over from the old item.
            MorphHelper.MorphObject(mi, item);
            MorphHelper.MorphProperties(mi, item);

            // This runs after the properties are copied, so the copied display name is replaced by
            // the new instance's default.
            item.Properties["DisplayName"].SetValue(host.DisplayName);
            // Selecting the new item makes the property grid show the rebuilt activity.
            Selection.SelectOnly(mi.GetEditingContext(), item);
        }
    }
}
