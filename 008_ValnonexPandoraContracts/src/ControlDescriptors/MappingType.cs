/*
 * Four mapping targets numbered 0 to 3, with Attribute at 0 as the default value.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public enum MappingType
    {
        Attribute = 0,
        Child,
        Self,
        Parent
    }
}
