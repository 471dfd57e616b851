using System;

namespace Valnonex.Pandora.Contracts.Entity
{
    /// <summary>
    /// Identifies one exported object by id and type name. SkipCondition is only used by the
    /// component export.
    /// </summary>
    public class EntityObject
    {
        /// <summary>
        /// Gets or sets a value of the ObjectId
        /// </summary>
        public Guid ObjectId { get; set; }

        /// <summary>
        /// Gets or sets a value of the EntityType
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// Gets or sets a value of the SkipCondition
        /// Only apply to the component export
        /// </summary>
        public string SkipCondition { get; set; }
    }
}
