using System;

namespace Valnonex.Pandora.Contracts.Audience
{
    /// <summary>
    /// Resolves parent audience dimensions recursively.
    /// </summary>
    public interface IAudienceDimensions
    {
        /// <summary>
        /// Gets parent locations recursively
        /// </summary>
        /// <param name="locationsId"></param>
        /// <returns></returns>
        Guid[] GetParentLocations(Guid[] locationsId);
        /// <summary>
        /// Gets parent orgUnits recursively
        /// </summary>
        /// <param name="orgUnits"></param>
        /// <returns></returns>
        Guid[] GetParentOrgUnits(Guid[] orgUnits);
    }
}
