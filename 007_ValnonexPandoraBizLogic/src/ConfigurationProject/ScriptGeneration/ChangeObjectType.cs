/*
 * Undefined comes first, so an unset or default ChangeObjectType value is Undefined.
 */
namespace Valnonex.Pandora.BizLogic.ConfigurationProject.ScriptGeneration
{
    /// <summary>What a package script changes.</summary>
    public enum ChangeObjectType
    {
        Undefined,
        Schema,
        StandardObject,
        SoBuObject,
        UserObject
    }
}
