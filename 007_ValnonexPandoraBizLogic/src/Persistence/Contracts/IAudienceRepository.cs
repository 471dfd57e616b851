using System;
using System.Collections.Generic;
using Valnonex.Contracts.Common.Security;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored audiences (class PDRAudienceClass, one row per guarded object).</summary>
    public interface IAudienceRepository
    {
        /// <summary>The audiences whose rows match an ASQL condition, keyed by the guarded object's ID.</summary>
        IDictionary<Guid, AudienceInfo> GetAudience(string whereCondition);

        /// <summary>The audiences of the given objects, keyed by object ID (objects without one are left out).</summary>
        IDictionary<Guid, AudienceInfo> GetAudience(Guid[] objectIds);

        /// <summary>Writes the audience to every object named (creating rows where missing).</summary>
        void UpdateAudience(UpdateAudienceInfo updateAudienceInfo);

        /// <summary>The objects that exist, each with the name of its object type.</summary>
        IEnumerable<Tuple<Guid, string>> GetByObjects(IEnumerable<Guid> objectIds);
    }
}
