/*
 * Loads the location and org unit classes as child-to-parent ID maps, both through the shared
 * GetTree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>The location and organizational unit trees (their Parent attribute).</summary>
    public class AudienceDimensionsRepository : IAudienceDimensionsRepository
    {
        private readonly IDbProvider _dbProvider;

        public AudienceDimensionsRepository(IDbProvider dbProvider)
        {
            _dbProvider = dbProvider;
        }

        public Dictionary<Guid, Guid> GetLocations() => GetTree("SPSLocationClassBase");

        public Dictionary<Guid, Guid> GetOrgUnits() => GetTree("SPSOrgUnitClassBase");

        /// <summary>
        /// The (string)null cast picks the overload that takes a condition string. A NULL Parent
        /// maps to Guid.Empty. When an ID appears in several rows, the first row's parent is kept,
        /// because ToDictionary rejects duplicate keys.
        /// </summary>
        private Dictionary<Guid, Guid> GetTree(string className) =>
            _dbProvider.GetUnsecureData(className, "[Expression-ObjectID] AS Id, Parent", (string)null,
                    r => (Id: r.Field<Guid>("Id"), Parent: r.IsNull("Parent") ? Guid.Empty : r.Field<Guid>("Parent")))
                .GroupBy(r => r.Id)
                .ToDictionary(g => g.Key, g => g.First().Parent);
    }
}
