/*
 * Turns a component into bytes and back; reading needs the full type name.
 */
namespace Valnonex.ServiceRepository.BizLogic.Components.IntermediateStorage
{
    public interface IStorageObjectSerializer
    {
        byte[] Serialize(object component);
        object Deserialize(byte[] data, string componentFullTypeName);
    }
}
