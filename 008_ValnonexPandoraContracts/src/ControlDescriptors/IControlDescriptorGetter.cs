/*
 * Declares one call that returns control descriptors as an array.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public interface IControlDescriptorGetter
    {
        ControlDescriptor[] GetDescriptors();
    }
}
