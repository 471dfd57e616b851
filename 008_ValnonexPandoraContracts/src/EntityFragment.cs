using Valnonex.Pandora.Contracts.EntityService;
using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Stellt eine Entität dar
    /// </summary>
    public class EntityFragment
    {
        /// <summary>
        /// The parameterless constructor lets the serializer create instances. The IsArchived
        /// initializer runs here, so it is false unless the payload sets it.
        /// </summary>
        public EntityFragment()
        {

        }

        /// <summary>
        /// Entity id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Entity object id
        /// </summary>
        public Guid ObjectId { get; set; }

        /// <summary>
        /// Entity type
        /// </summary>
        public string EntityType { get; set; }

        /// <summary>
        /// Entity display name
        /// </summary>
        public string DisplayString { get; set; }

        /// <summary>
        /// Display Expression
        /// </summary>
        public string DisplayExpression { get; set; }

        /// <summary>
        /// Is the entity marked as archived on the dataset view
        /// </summary>
        public Boolean IsArchived { get; set; } = false;
    }
}
