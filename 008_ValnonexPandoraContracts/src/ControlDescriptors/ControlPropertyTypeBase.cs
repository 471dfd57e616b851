/*
 * Root of the property-type classes; each subclass reports its kind through GetPropertyType.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public abstract class ControlPropertyTypeBase
    {
        public abstract ControlPropertyType GetPropertyType();
    }
}
