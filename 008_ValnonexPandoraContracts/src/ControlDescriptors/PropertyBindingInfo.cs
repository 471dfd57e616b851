/*
 * Describes where a control property takes its value from: the parent, itself, a named attribute
 * or a named child field, together with how that value is interpreted. The constructor sets
 * Attribute mapping and ByEditorType, and each static factory starts from those defaults before it
 * overrides fields. FromAttribute therefore depends on the constructor for its Attribute mapping
 * type.
 */
using System;
using System.ComponentModel;

namespace Valnonex.Pandora.Contracts.ControlDescriptors {
    public class PropertyBindingInfo {
        public string PropertyName { get; set; }

        /// <summary>
        /// The attribute only informs tools and serializers that read it; a new instance gets
        /// Attribute from the constructor, not -1.
        /// </summary>
        [DefaultValue(-1)]
        public MappingType MappingType { get; set; }

        public MappingValueType MappingValueType { get; set; }

        public string MappingName { get; set; }

        public PropertyBindingInfo() {
            MappingType = MappingType.Attribute;
            MappingValueType = MappingValueType.ByEditorType;
        }

        public static PropertyBindingInfo FromParent(string propertyName, MappingValueType mappingValueType = MappingValueType.ByEditorType) {
            return new PropertyBindingInfo {
                PropertyName = propertyName,
                MappingType = MappingType.Parent,
                MappingValueType = mappingValueType,
            };
        }

        /// <summary>
        /// The overloads without a property name pass null for PropertyName; for example,
        /// FromParent() yields Parent, ByEditorType and a null PropertyName.
        /// </summary>
        public static PropertyBindingInfo FromParent() {
            return FromParent(null);
        }

        public static PropertyBindingInfo FromParent(MappingValueType mappingValueType) {
            return FromParent(null, mappingValueType);
        }

        public static PropertyBindingInfo FromSelf(string propertyName, MappingValueType mappingValueType = MappingValueType.ByEditorType) {
            return new PropertyBindingInfo {
                PropertyName = propertyName,
                MappingType = MappingType.Self,
                MappingValueType = mappingValueType
            };
        }

        public static PropertyBindingInfo FromSelf() {
            return FromSelf(null);
        }

        public static PropertyBindingInfo FromSelf(MappingValueType mappingValueType) {
            return FromSelf(null, mappingValueType);
        }

        /// <summary>
        /// Sets no MappingType, so the result keeps Attribute and ByEditorType from the
        /// constructor, with the attribute name in MappingName.
        /// </summary>
        public static PropertyBindingInfo FromAttribute(string propertyName, string attributeName) {
            return new PropertyBindingInfo {
                PropertyName = propertyName,
                MappingName = attributeName
            };
        }

        public static PropertyBindingInfo FromAttribute(string attributeName) {
            return FromAttribute(null, attributeName);
        }

        /// <summary>
        /// The filedName argument goes into MappingName, so Child and Attribute mappings both keep
        /// their source name in that field.
        /// </summary>
        public static PropertyBindingInfo FromChild(string propertyName, string filedName, MappingValueType mappingValueType = MappingValueType.ByEditorType) {
            return new PropertyBindingInfo {
                MappingType = MappingType.Child,
                PropertyName = propertyName,
                MappingName = filedName,
                MappingValueType = mappingValueType,
            };
        }

        public static PropertyBindingInfo FromChild(string filedName, MappingValueType mappingValueType = MappingValueType.ByEditorType) {
            return FromChild(null, filedName, mappingValueType);
        }
    }
}
