using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.Audience;

namespace Valnonex.Contracts.Common.Security
{
    /// <summary>
    /// Reads, stores and checks the audiences of configurable items.
    /// </summary>
    public interface IAudienceManager
    {
        /// <summary>
        /// One audience that is unrestricted only when all are, and holds the members of all.
        /// </summary>
        AudienceInfo GetAggregatedAudience(Guid[] objectIds, bool noCache = false);

        IDictionary<Guid, AudienceInfo> GetAudience(Guid[] objectIds);

        void UpdateAudience(UpdateAudienceInfo updateAudienceInfo);

        bool CheckAudience(IUserOwnership userOwnership, AudienceInfo audience, bool strictAdminCheck = false);

        /// <summary>
        /// Checks the current user against the audience of the object.
        /// </summary>
        bool CheckAudience(Guid objectId);

        /// <summary>
        /// Sorts member ids into users, roles, locations and org units.
        /// </summary>
        AudienceInfo GetAudienceInfo(Guid[] audienceMemberIds);

        AudienceInfoResult GetFullInfo(Guid objectId);

        void EnsureHasAudience(Guid objectId);

        Guid[] GetObjectsAvailableForRole(Guid roleId, string entityName);

        Guid[] GetObjectsAvailableForPerson(Guid userId, string entityName);

        void RemoveObjectsFromCache(Guid[] objectIds);
    }
}
