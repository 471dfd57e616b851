using Valnonex.Pandora.Contracts.Entity;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    ///  Stellt eine Baum-artige Entität dar
    /// </summary>
    public class EntityWithChildFragment : EntityFragment
    {
        /// <summary>
        /// Childs
        /// </summary>
        public EntityWithChildFragment[] Chidren { get; set; }
    }
}
