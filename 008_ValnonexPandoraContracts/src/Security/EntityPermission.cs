/*
 * Pairs an entity with the access permission granted on it.
 */
namespace Valnonex.Pandora.Contracts.Security
{
    public class EntityPermission
    {
        public EntityInfo Entity { get; set; }
        public AccessPermission Permission { get; set; }
    }
}
