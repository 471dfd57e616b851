/*
 * Describes one property of a control: its names, editor, default value, binding and XSLT
 * transform settings. ControlDescriptor keeps an array of these, finds them by Name and calls Copy
 * on each when it copies itself.
 */
using System;

namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public class ControlPropertyDescriptor
    {
        /// <summary>
        /// Position starts at 100 to match ControlDescriptor, and TransformType starts at Auto.
        /// Setting SkipIfDefaultValueEqualsValue to false only restates the bool default.
        /// </summary>
        public ControlPropertyDescriptor()
        {
            SkipIfDefaultValueEqualsValue = false;
            Position = 100;
            TransformType = PropertyTransformType.Auto;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string AttributeName { get; set; }
        public string Title { get; set; }
        public string Category { get; set; }
        public ControlPropertyEditor Editor { get; set; }
        public string RelatedProperty { get; set; }
        public PropertyTransformType TransformType { get; set; }
        public string Xslt { get; set; }
        public string Target { get; set; }
        public int Position { get; set; }
        public object DefaultValue { get; set; }
        public bool SkipIfDefaultValueEqualsValue { get; set; }
        public bool Required { get; set; }
        public bool Hidden { get; set; }
        public PropertyBindingInfo PropertyBindingAttribute { get; set; }
        public string Description { get; set; }
        public string RelatedPropertyValue { get; set; }


        /// <summary>
        /// A shallow copy: Editor, DefaultValue and PropertyBindingAttribute keep the same
        /// references. Mutating an editor on the copy therefore also changes it on the source
        /// descriptor.
        /// </summary>
        public ControlPropertyDescriptor Copy()
        {
            return new ControlPropertyDescriptor
            {
                Name = Name,
                Id = Id,
                Description = Description,
                Title = Title,
                Position = Position,
                Category = Category,
                Hidden = Hidden,
                RelatedProperty = RelatedProperty,
                AttributeName = AttributeName,
                DefaultValue = DefaultValue,
                Editor = Editor,
                PropertyBindingAttribute = PropertyBindingAttribute,
                RelatedPropertyValue = RelatedPropertyValue,
                Required = Required,
                SkipIfDefaultValueEqualsValue = SkipIfDefaultValueEqualsValue,
                Target = Target,
                TransformType = TransformType,
                Xslt = Xslt
            };
        }
    }
}
