using Valnonex.Pandora.Contracts.Entity;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    ///  Stellt eine hierarchische Entität dar
    /// </summary>
    public class EntityHierarchicalFragment : EntityFragment
    {
        /// <summary>
        /// ParentDisplayString
        /// </summary>
        public string ParentDisplayString { get; set; }

        /// <summary>
        /// Parents
        /// </summary>
        public EntityFragment[] Parents { get; set; }
    }
}
