/*
 * Static helpers that build ControlPropertyTypeBase arrays: from plain ControlPropertyType values,
 * from ready-made instances, as a single array type, or as a single key/description object type.
 */
using System.Linq;

namespace Valnonex.Pandora.Contracts.ControlDescriptors {
    public static class SupportedTypes {
        public static ControlPropertyTypeBase[] Make(params ControlPropertyType[] types) {
            // A null array yields an empty array; otherwise each value is wrapped by
            // SingleControlPropertyType.Create in order, so two values give two single-type
            // entries.
            return types == null ? new ControlPropertyTypeBase[0] : types.Select(type => SingleControlPropertyType.Create(type)).ToArray();
        }

        public static ControlPropertyTypeBase[] Make(params ControlPropertyTypeBase[] types) {
            // When the argument is not null, the caller's own array is returned.
            return types == null ? new ControlPropertyTypeBase[0] : types;
        }

        public static ControlPropertyTypeBase[] MakeArray() {
            return new ControlPropertyTypeBase[] {
                new ArrayControlPropertyType()
            };
        }

        public static ControlPropertyTypeBase[] MakeObject(string keyName, ControlPropertyType keyType, string descriptionName, ControlPropertyType descriptionType) {
            return new ControlPropertyTypeBase[] {
                new ObjectControlPropertyType {
                    Key = new NamedSingleControlPropertyType {
                        Name = keyName,
                        Type = keyType,
                    },
                    Description = new NamedSingleControlPropertyType {
                        Name = descriptionName,
                        Type = descriptionType,
                    },
                }
            };
        }
    }
}
