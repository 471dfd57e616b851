/*
 * Applies and merges diffs of UserRolePermissions. ApplyObjectDiff walks a change map and routes
 * the entities and dimension collections through ProcessArray with an id selector, while other
 * writable properties are set by converting the value. MergeDiffs combines diffs through the base
 * class, then removes ids that appear as both added and removed in each collection. It then
 * recomputes HasChanges from what remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common.Json;
using Valnonex.Pandora.BizLogic.ObjectsDiff;
using Valnonex.Pandora.Contracts.ObjectsDiff;
using Valnonex.Pandora.Contracts.Security;

namespace Valnonex.Pandora.BizLogic.Security
{
    public class UserRolePermissionsMerge : ObjectsMerge<UserRolePermissions, UserRolePermissionsDiff>
    {        
        /// <summary>
        /// Lowercase keys, since they are compared with lowercased property names.
        /// </summary>
        private const string EntitiesKey = "entities";
        private const string OrgUnitsDimensionsKey = "orgunitdimensions";
        private const string LocationsDimensionsKey = "locationdimensions";
        private const string CostCenterDimensionsKey = "costcenterdimensions";

        protected override T ApplyObjectDiff<T>(T obj, Dictionary<string, object> changes)
        {
            // With a null object or change map, the object is returned unchanged.
            if (obj != null && changes != null)
            {
                foreach (var change in changes)
                {
                    var property = change.Key;
                    var newValue = change.Value;
                    // Changes whose name does not resolve to a property are skipped.
                    var objProperty = GetProperty(obj, property);
                    if (objProperty != null)
                    {
                        if (property.ToLower() == EntitiesKey)
                        {
                            // GetDiff reads the change value as a typed collection change; a null
                            // result leaves the property untouched.
                            UserRolePermissionsChange<EntityPermission> diff = 
                                GetDiff<UserRolePermissionsChange<EntityPermission>, EntityPermission>(newValue);
                            if (diff != null)
                            {
                                // ProcessArray returns the updated object, which replaces obj for
                                // the remaining changes. Entities are matched by the id of their
                                // Entity.
                                obj = (T)ProcessArray(obj, property, diff, (s) => s.Entity.Id.ToString());
                            }
                        }
                        else if (property.ToLower() == CostCenterDimensionsKey || property.ToLower() == OrgUnitsDimensionsKey || property.ToLower() == LocationsDimensionsKey)
                        {
                            UserRolePermissionsChange<Dimension> diff =
                                GetDiff<UserRolePermissionsChange<Dimension>, Dimension>(newValue);
                            if (diff != null)
                            {
                                // Dimensions are matched by Id, as the diff calculator keys them.
                                obj = (T)ProcessArray(obj, property, diff, (s) => s.Id.ToString());
                            }
                        }
                        else
                        {
                            // Read-only properties are ignored, and the value is converted to the
                            // property's type before it is set.
                            if (objProperty.CanWrite)
                            {
                                objProperty.SetValue(obj, ConvertToType(change.Value, objProperty.PropertyType));
                            }
                        }
                    }
                }
            }
            return obj;
        }

        public override UserRolePermissionsDiff MergeDiffs(UserRolePermissionsDiff[] diffs)
        {
            var result = base.MergeDiffs(diffs);
            // Treated as changed when there is no change map; otherwise recomputed from the
            // collections below and any other changed property.
            result.HasChanges = true;
            if (result.Changes != null)
            {
                // Adding/Removing duplicates removing
                this.RemoveDuplicatesAddRemove<EntityPermission>(result, EntitiesKey, 
                    (entity) => entity.Entity.Id, 
                    out var entitiesHasChanges);
                // Each collection is cleaned separately and reports whether anything is left in
                // it.
                this.RemoveDuplicatesAddRemove<Dimension>(result, CostCenterDimensionsKey,
                    (dimension) => dimension.Id,
                    out var dimensionsHasChanges);
                this.RemoveDuplicatesAddRemove<Dimension>(result, LocationsDimensionsKey,
                    (dimension) => dimension.Id,
                    out var locationsHasChanges);
                this.RemoveDuplicatesAddRemove<Dimension>(result, OrgUnitsDimensionsKey,
                    (dimension) => dimension.Id,
                    out var orgUnitsHasChanges);
                
                // For example, changes holding only Entities, with A both added and removed, end
                // up empty after cleanup, so HasChanges becomes false. Any key outside the four
                // collections keeps it true.
                result.HasChanges = entitiesHasChanges || dimensionsHasChanges || locationsHasChanges || orgUnitsHasChanges ||
                    result.Changes.Any(c => !new[] { EntitiesKey, CostCenterDimensionsKey, LocationsDimensionsKey, OrgUnitsDimensionsKey }.Contains(c.Key.ToLower()));
            }

            return result;
        }

        private void RemoveDuplicatesAddRemove<T>(IObjectDiff diff, string collectionKey, Func<T, Guid> keyFunc, out bool hasChanges)
        {
            // The key is matched ignoring case, and its stored spelling is kept for the
            // write-back. A null diff or change map leaves hasChanges false.
            var collectionProperty = diff?.Changes?.FirstOrDefault(c => 
                String.Compare(c.Key, collectionKey, StringComparison.InvariantCultureIgnoreCase) == 0).Key;
            hasChanges = false;
            if (collectionProperty != null)
            {
                var addedEntities = new List<Guid>();
                var removedEntities = new List<Guid>();
                // The value is round-tripped through JSON so it can be read as a typed change
                // whether or not it already is one.
                var change =
                    diff
                        .Changes[collectionProperty]
                        .ToJson()
                        .FromJson<UserRolePermissionsChange<T>>();
                if (change != null)
                {
                    if (change.Added != null)
                    {
                        addedEntities = change.Added.Select(keyFunc).ToList();
                    }

                    if (change.Removed != null)
                    {
                        // Removed entries are id strings, and Guid.Parse throws on one that is not
                        // a valid Guid.
                        removedEntities = change.Removed.Select(Guid.Parse).ToList();
                    }
                    // Example: Added A,B and Removed A,C give the overlap A, leaving Added B and
                    // Removed C.
                    List<Guid> addAndRemoved = addedEntities.Intersect(removedEntities).ToList();
                    if (addAndRemoved.Count > 0)
                    {
                        change.Added = change.Added?.Where(entity => 
                            !addAndRemoved.Contains(keyFunc(entity))).ToArray();
                    }

                    if (addAndRemoved.Count > 0)
                    {
                        change.Removed = change.Removed?.Where(entityId => 
                            !addAndRemoved.Contains(Guid.Parse(entityId))).ToArray();
                    }

                    // Modified entries are kept as they are but still count as changes.
                    hasChanges = (change.Added != null && change.Added.Length > 0)
                                 || (change.Removed != null && change.Removed.Length > 0)
                                 || (change.Modified != null && change.Modified.Count > 0);
                    // The typed change replaces the stored value even when nothing was removed.
                    diff.Changes[collectionProperty] = change;
                }
            }
        }

    }
}
