using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>The hierarchies audiences are resolved along.</summary>
    public interface IAudienceDimensionsRepository
    {
        /// <summary>Location ID to parent location ID (Guid.Empty for a root).</summary>
        Dictionary<Guid, Guid> GetLocations();

        /// <summary>Organizational unit ID to parent unit ID (Guid.Empty for a root).</summary>
        Dictionary<Guid, Guid> GetOrgUnits();
    }
}
