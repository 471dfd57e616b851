/*
 * Extends the getter with base descriptors, styles, full descriptor sets and property lookup by
 * control ids. Separate calls clear the main cache and the styles cache, and AddInheritedData
 * takes base controls and returns descriptors.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public interface IControlDescriptorService : IControlDescriptorGetter
    {
        ControlDescriptor[] GetBaseDescriptors();
        void ClearCache();
        void ClearStylesCache();
        ControlDescriptorStyle[] GetControlDescriptorStyles();
        ControlDescriptor[] AddInheritedData(ControlDescriptor[] baseControls);
        ControlDescriptors GetFullDescriptors();
        ControlPropertyInfo[] GetProperties(System.Guid[] controlIds);
    }
}
