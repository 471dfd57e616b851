/*
 * Wraps one ControlPropertyType value: Create stores it, and GetPropertyType returns whatever was
 * stored, so the reported kind is not fixed by the class.
 */
using System.ComponentModel;

namespace Valnonex.Pandora.Contracts.ControlDescriptors {
    public class SingleControlPropertyType : ControlPropertyTypeBase {
        [DefaultValue(-1)]
        public ControlPropertyType Type { get; set; }

        public static ControlPropertyTypeBase Create(ControlPropertyType type) {
            return new SingleControlPropertyType {
                Type = type
            };
        }

        public override ControlPropertyType GetPropertyType() {
            return Type;
        }
    }
}
