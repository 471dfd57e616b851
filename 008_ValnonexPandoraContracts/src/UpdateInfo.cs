namespace Valnonex.Pandora.Contracts
{
    using System;

    /// <summary>
    /// This class is contains information which will be used to update the entity and property
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// Gets or sets the Id of the object which should be updated
        /// </summary>
        public Guid ObjectId { get; set; }

        /// <summary>
        /// Gets or sets the managed entity name.
        /// </summary>
        public string EntityName { get; set; }

        /// <summary>
        /// Gets or sets name of the expression which should have a simple name expression.
        /// </summary>
        public string ExpressionBaseClassName { get; set; }

        /// <summary>
        /// Gets or sets list of values which should be updated
        /// </summary>
        public PropertyUpdateInfo[] Values { get; set; }
    }
}
