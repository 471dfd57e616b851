/*
 * Computes a property-level diff between two TObj objects and packs it into a TObjDiff with a
 * HasChanges flag. Public properties are compared through reflection. Reference-type values that
 * serialize to the same JSON count as equal, and scalars are compared after the new value is
 * converted with ObjectsMerge.ConvertToType. Array properties go to the
 * CheckArrayPropertiesChanges hook, which does nothing unless a subclass overrides it; there a
 * subclass can use CheckObjectsArray to split keyed arrays into added, removed and modified items,
 * recursing into the same property comparison. _hasChanges is reset by each CalculateDiff and set
 * by the helpers, so one instance runs one diff at a time.
 */
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts.ObjectsDiff;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Valnonex.Pandora.BizLogic.ObjectsDiff
{
    public abstract class ObjectsDiffCalculator<TObj, TObjDiff>
        where TObj : class, new()
        where TObjDiff : class, IObjectDiff, new()
    {
        /// <summary>
        /// Set by every helper that records a change, including helpers reached from subclass
        /// hooks, and read once at the end of CalculateDiff.
        /// </summary>
        private bool _hasChanges;

        public virtual TObjDiff CalculateDiff(string baseObjectJson, string newObjectJson)
        {
            // Empty base JSON means the diff is taken against a default TObj. Empty new JSON gives
            // a null new object, for which GetObjectChanges records nothing.
            var baseObject = !string.IsNullOrWhiteSpace(baseObjectJson)
                ? baseObjectJson.FromJson<TObj>()
                : new TObj();
            TObj newObject = string.IsNullOrWhiteSpace(newObjectJson) ? null : newObjectJson.FromJson<TObj>();
            return CalculateDiff(baseObject, newObject);
        }
        public virtual TObjDiff CalculateDiff(TObj baseObject, TObj newObject)
        {
            _hasChanges = false;
            var changes = GetObjectChanges(baseObject, newObject);

            var objectDiff = new TObjDiff { HasChanges = _hasChanges, Changes = changes };

            return objectDiff;
        }

        /// <summary>
        /// Matches items by their getKeyFunc key, compared case-insensitively, and ignores items
        /// with blank keys. Returns default (null for reference types) when nothing changed,
        /// otherwise a T4 that holds only the non-empty parts. Example: base keys A and b with new
        /// keys B and c give Added [c], Removed ["A"], and a Modified entry for b only if its
        /// properties differ from B's.
        /// </summary>
        protected T4 CheckObjectsArray<T3, T4>(T3[] baseAray, T3[] newArray, Func<T3, string> getKeyFunc)
            where T4 : IObjectChange<T3>, new()
        {
            var added = GetAddedObjects(baseAray, newArray, getKeyFunc);

            var removedKeys = GetRemovedObjectsKeys(baseAray, newArray, getKeyFunc);

            var modified = GetObjectsChanges(baseAray, newArray, getKeyFunc);

            T4 result = default;
            if (added.Length == 0 && removedKeys.Length == 0 && modified.Count == 0)
            {
                return result;
            }
            result = new T4();
            if (added.Length != 0)
                result.Added = added;
            if (removedKeys.Length != 0)
                result.Removed = removedKeys;
            if (modified.Count > 0)
                result.Modified = modified;
            return result;

        }

        private T3[] GetAddedObjects<T3>(T3[] baseArray, T3[] newArray, Func<T3, string> getKeyFunc)
        {
            var added = new List<T3>();
            if (newArray != null && newArray.Length > 0)
            {
                // A missing base array counts as empty, so every keyed new item is reported as
                // added.
                baseArray ??= Array.Empty<T3>();
                // Keys are lower-cased so that matching ignores case.
                var baseSourcesKeys =
                    baseArray.Where(s => !string.IsNullOrWhiteSpace(getKeyFunc(s)))
                        .Select(s => getKeyFunc(s).ToLower());

                added.AddRange(newArray
                    .Where(s => !string.IsNullOrWhiteSpace(getKeyFunc(s))
                                && !baseSourcesKeys.Contains(getKeyFunc(s).ToLower())).ToArray());
            }

            if (added.Count > 0)
                _hasChanges = true;

            return added.ToArray();
        }

        private string[] GetRemovedObjectsKeys<T3>(T3[] baseSources, T3[] newSources, Func<T3, string> getKeyFunc)
        {
            var removedKeys = new List<string>();
            if (baseSources != null && baseSources.Length > 0)
            {
                newSources ??= Array.Empty<T3>();

                var newSourcesKeys =
                    newSources.Where(s => !string.IsNullOrWhiteSpace(getKeyFunc(s)))
                        .Select(s => getKeyFunc(s).ToLower());

                // Removed keys are returned in the base array's original casing, not lower-cased.
                removedKeys.AddRange(baseSources
                    .Where(s => !string.IsNullOrWhiteSpace(getKeyFunc(s))
                                && !newSourcesKeys.Contains(getKeyFunc(s).ToLower()))
                    .Select(getKeyFunc)
                    .ToArray());
            }

            if (removedKeys.Count > 0)
                _hasChanges = true;

            return removedKeys.ToArray();
        }

        /// <summary>
        /// Returns a map from each matched base item's key, in base casing, to the property changes
        /// found for that item; items without changes are left out. If either array is null, the
        /// map is empty.
        /// </summary>
        private Dictionary<string, Dictionary<string, object>> GetObjectsChanges<T3>(
            T3[] baseSources,
            T3[] newSources,
            Func<T3, string> getKeyFunc)
        {
            var changes = new Dictionary<string, Dictionary<string, object>>();
            if (baseSources == null || newSources == null)
            {
                return changes;
            }

            var baseSourcesKeys = baseSources.Where(s => !string.IsNullOrWhiteSpace(getKeyFunc(s)))
                .Select(s => getKeyFunc(s).ToLower());

            var matchKeys = newSources.Where(s => !string.IsNullOrWhiteSpace(getKeyFunc(s))
                                                  && baseSourcesKeys.Contains(getKeyFunc(s).ToLower()))
                .Select(s => getKeyFunc(s).ToLower()).ToArray();

            if (matchKeys.Length == 0)
            {
                return changes;
            }

            var mathBaseSources = baseSources.Where(s => !string.IsNullOrWhiteSpace(getKeyFunc(s))
                                                         && matchKeys.Contains(getKeyFunc(s).ToLower()))
                .ToArray();
            var mathNewSources = newSources.Where(s => !string.IsNullOrWhiteSpace(getKeyFunc(s))
                                                       && matchKeys.Contains(getKeyFunc(s).ToLower()))
                .ToArray();

            foreach (var mathBaseSource in mathBaseSources)
            {
                // The lookup uses culture-aware, case-insensitive comparison, and when keys repeat
                // the first new item with a matching key wins.
                var mathNewSource = mathNewSources.First(s => string.Equals(getKeyFunc(s), getKeyFunc(mathBaseSource), StringComparison.CurrentCultureIgnoreCase));

                if (mathNewSource == null)
                {
                    continue;
                }

                // Recurses into the same property comparison used for the root objects, so nested
                // arrays again go through CheckArrayPropertiesChanges.
                var differencies = GetObjectChanges(mathBaseSource, mathNewSource);
                if (differencies.Count > 0)
                {
                    changes.Add(getKeyFunc(mathBaseSource), differencies);
                }
            }

            return changes;
        }

        /// <summary>
        /// Walks the public properties of the base object's runtime type and looks each one up by
        /// name on the new object's type; a property the new object lacks reads as null. Returns an
        /// empty map when either object is null.
        /// </summary>
        private Dictionary<string, object> GetObjectChanges(object baseObject, object newObject)
        {
            var changes = new Dictionary<string, object>();
            if (baseObject == null || newObject == null)
            {
                return changes;
            }

            var properties = baseObject.GetType().GetProperties();

            foreach (var property in properties)
            {
                var propertyName = property.Name;
                var baseProperty = baseObject.GetType().GetProperty(propertyName);
                if (baseProperty == null)
                {
                    continue;
                }

                var propertyType = baseProperty.PropertyType;
                var isArray = propertyType.IsArray;

                var baseValue = baseProperty.GetValue(baseObject);
                var newValue = newObject.GetType().GetProperty(propertyName)?.GetValue(newObject);

                // A null base counts as no change when the new value is also null, or is Watchable
                // true, or is RefreshInterval 0.
                if (baseValue == null
                    && (newValue == null
                        || newValue.Equals(true) && propertyName == "Watchable"
                        || newValue.Equals(0) && propertyName == "RefreshInterval"))
                {
                    continue;
                }

                if (!propertyType.IsValueType)
                {
                    // Reference values whose JSON forms are deep-equal are skipped before the
                    // array or scalar comparison.
                    if (baseValue != null && DeepObjectsJsonCompare(baseValue, newValue))
                    {
                        continue;
                    }

                    if (isArray)
                    {
                        // Array changes are recorded only by an override of this hook, since the
                        // base implementation adds nothing.
                        CheckArrayPropertiesChanges(property, baseValue, newValue, ref changes);
                    }
                    else
                    {
                        if (!ValueIsEqual(baseValue, newValue, propertyType))
                        {
                            changes.Add(propertyName, newValue);
                            _hasChanges = true;
                        }
                    }
                }
                else
                {
                    // Value types, nullable ones included, go through ValueIsEqual. For example,
                    // base null and new 5 on an int? property records 5, because a null base never
                    // compares equal.
                    if (!ValueIsEqual(baseValue, newValue, propertyType))
                    {
                        changes.Add(propertyName, newValue);
                        _hasChanges = true;
                    }
                }
            }

            return changes;
        }

        /// <summary>
        /// Empty by default. An override can record array-property changes into the same
        /// dictionary, for instance by calling CheckObjectsArray.
        /// </summary>
        public virtual void CheckArrayPropertiesChanges(PropertyInfo property, object baseValue, object newValue,
            ref Dictionary<string, object> changes)
        {
        }

        /// <summary>
        /// Converts the new value to the property type first, so that, for example, a long 5 read
        /// from JSON equals an int 5. A null base always counts as different.
        /// </summary>
        private static bool ValueIsEqual(object baseValue, object newValue, Type valueType)
        {
            newValue = ObjectsMerge<TObj, TObjDiff>.ConvertToType(newValue, valueType);
            return baseValue?.Equals(newValue) ?? false;
        }

        private static bool DeepObjectsJsonCompare(object obj1, object obj2)
        {

            if (obj1 == null && obj2 == null)
            {
                return true;
            }

            // Compares the JSON forms of both values with JToken.DeepEquals. One null and one
            // non-null value count as unequal.
            return obj1 != null && obj2 != null && JToken.DeepEquals(obj1.ToJson(), obj2.ToJson());
        }
    }
}
