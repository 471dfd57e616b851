/*
 * Adds no members; it is ObjectDescriptorWithFragment under a Pandora contracts name.
 */
namespace Valnonex.Pandora.Contracts
{
    using Valnonex.Contracts.Common;

    public class ObjectInfo : ObjectDescriptorWithFragment
    {
    }
}
