/*
 * Describes list-valued control property types. The base class sets IsArray once in its
 * constructor and reports Fragment, while the object variant adds an element object type and
 * reports MultipleObjectReference instead.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public class ArrayControlPropertyType : ControlPropertyTypeBase
    {
        public bool IsArray { get; }

        public ArrayControlPropertyType()
        {
            IsArray = true;
        }

        public override ControlPropertyType GetPropertyType()
        {
            return ControlPropertyType.Fragment;
        }
    }

    public class ArrayObjectControlPropertyType : ArrayControlPropertyType
    {
        public ObjectControlPropertyType Object { get; set; }

        public override ControlPropertyType GetPropertyType()
        {
            return ControlPropertyType.MultipleObjectReference;
        }
    }
}
