/*
 * Describes an object-reference property type as a named key plus a named description, and reports
 * ObjectReference from GetPropertyType.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors {
    public class ObjectControlPropertyType : ControlPropertyTypeBase {
        public override ControlPropertyType GetPropertyType() {
            return ControlPropertyType.ObjectReference;
        }

        public NamedSingleControlPropertyType Key { get; set; }

        public NamedSingleControlPropertyType Description { get; set; }
    }
}
