/*
 * Resolves every ancestor of the given location or org-unit IDs by walking child-to-parent maps
 * that the repository returns. Each map is fetched through a named cache dictionary when a cache
 * provider was supplied, or straight from the repository on every call otherwise. Both public
 * methods fold the ancestors of each input ID into one array with Union, so repeats are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common.Collections;
using Valnonex.Common.Dictionaries;
using Valnonex.Pandora.Contracts.Audience;
using Valnonex.Pandora.Persistence.Contracts;

namespace Valnonex.Pandora.BizLogic.Audience
{
    /// <inheritdoc cref="IAudienceDimensions"/>
    public class AudienceDimensions : IAudienceDimensions
    {
        private readonly IAudienceDimensionsRepository _dimensionsRepository;
        /// <summary>
        /// Holds one child-to-parent map per key, "Locations" or "OrgUnits"; null when no cache
        /// provider was given, which makes the map getters hit the repository each time.
        /// </summary>
        private readonly CacheObservableDictionary<string, Dictionary<Guid, Guid>> _dimensionsCache;

        public AudienceDimensions(IAudienceDimensionsRepository dimensionsRepository,
            ICacheProvider cacheProvider)
        {
            _dimensionsRepository = dimensionsRepository;
            _dimensionsCache =
                cacheProvider?.CreateDictionary<string, Dictionary<Guid, Guid>>(nameof(AudienceDimensions));
        }

        /// <inheritdoc />
        public Guid[] GetParentLocations(Guid[] locationsId)
        {
            var aggregate = Array.Empty<Guid>();
            // Null or empty input returns an empty array without loading the map.
            if (locationsId == null || locationsId.Length == 0)
            {
                return aggregate;
            }

            var locationsMap = GetLocationsMap();
            // Example: with A→B, B→C and C mapped to Guid.Empty, input [A, B] yields {B, C} from
            // A, then nothing new from B, giving [B, C]; an input ID appears only if it is a
            // parent of another input.
            return locationsId.Aggregate(
                aggregate,
                (current, locationId) => current.Union(GetParentsRecursive(locationsMap, locationId)).ToArray()
            );
        }

        /// <inheritdoc />
        public Guid[] GetParentOrgUnits(Guid[] orgUnits)
        {
            var empty = Array.Empty<Guid>();

            if (orgUnits == null || orgUnits.Length == 0)
            {
                return empty;
            }

            var orgUnitsMap = GetOrgUnitsMap();
            return orgUnits.Aggregate(
                empty,
                (current, orgUnitId) => current.Union(GetParentsRecursive(orgUnitsMap, orgUnitId)).ToArray()
            );
        }

        private static IEnumerable<Guid> GetParentsRecursive(IReadOnlyDictionary<Guid, Guid> map, Guid childGuid)
        {
            // A missing key or a Guid.Empty parent ends the chain; otherwise the nearest parent
            // comes first, followed by its own ancestors.
            if (map.TryGetValue(childGuid, out var parentGuid) && parentGuid != Guid.Empty)
            {
                return new List<Guid> { parentGuid }.Concat(GetParentsRecursive(map, parentGuid));
            }

            return Array.Empty<Guid>();
        }

        private Dictionary<Guid, Guid> GetLocationsMap() =>
            _dimensionsCache == null
                ? _dimensionsRepository.GetLocations()
                : _dimensionsCache.GetOrAdd("Locations", _ => _dimensionsRepository.GetLocations());

        private Dictionary<Guid, Guid> GetOrgUnitsMap() =>
            _dimensionsCache != null
                ? _dimensionsCache.GetOrAdd("OrgUnits", _ => _dimensionsRepository.GetOrgUnits())
                : _dimensionsRepository.GetOrgUnits();
    }
}
