/*
 * Three value kinds numbered 0 to 2; ByEditorType is 0, so it is the default value.
 */
namespace Valnonex.Pandora.Contracts.ControlDescriptors
{
    public enum MappingValueType
    {
        ByEditorType = 0,
        ObjectName,
        Object
    }
}
