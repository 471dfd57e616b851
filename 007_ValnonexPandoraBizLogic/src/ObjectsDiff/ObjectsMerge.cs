/*
 * Applies diffs from the diff calculator back onto objects and combines several diffs into one.
 * ApplyDiff hands the change map to ApplyObjectDiff, which returns the object unchanged unless a
 * subclass overrides it. Subclasses can route array properties through ProcessArray, which applies
 * added, removed and modified items by key. ConvertToType is also used by ObjectsDiffCalculator to
 * normalize values before comparing. GetDiff turns a change entry, either a typed object or a
 * JObject from deserialized JSON, back into an IObjectChange.
 */
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts.ObjectsDiff;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
// ReSharper disable PossibleMultipleEnumeration

namespace Valnonex.Pandora.BizLogic.ObjectsDiff
{
    public class ObjectsMerge<TObj, TObjDiff>
        where TObj : class, new()
        where TObjDiff : class, IObjectDiff, new()
    {
        public TObj ApplyDiff(string dataModelExtension, string diff)
        {
            var obj = !string.IsNullOrWhiteSpace(dataModelExtension)
                ? dataModelExtension.FromJson<TObj>()
                : new TObj();
            TObjDiff diffObj = string.IsNullOrWhiteSpace(diff) ? null : diff.FromJson<TObjDiff>();

            return ApplyDiff(obj, diffObj);
        }

        /// <summary>
        /// A null diff, or one with HasChanges false, returns the object as is.
        /// </summary>
        public TObj ApplyDiff(TObj obj, TObjDiff diff)
        {
            return diff == null || !diff.HasChanges
                ? obj
                : this.ApplyObjectDiff(obj, diff.Changes);
        }

        /// <summary>
        /// Appends the added items and drops any base item whose key equals an added key, using
        /// exact case-sensitive string matching. Example: base [A1, B1] plus added [B2, C], keyed
        /// A, B, B and C, gives [A1, B2, C].
        /// </summary>
        private static T[] ApplyAdd<T>(T[] baseArray, T[] addArray, Func<T, string> getKeyFunc)
        {

            if (!(addArray is { Length: > 0 }))
            {
                return baseArray;
            }

            if (baseArray is null or { Length: 0 })
            {
                return addArray;
            }

            var addedArrayKeys = addArray.Select(getKeyFunc);

            baseArray = baseArray.Where(a => !addedArrayKeys.Contains(getKeyFunc.Invoke(a))).Concat(addArray)
                .ToArray();

            return baseArray;
        }

        /// <summary>
        /// Removes items by key, ignoring case by lower-casing both sides. A null base becomes an
        /// empty array only when there is something to remove.
        /// </summary>
        private T[] ApplyRemove<T>(T[] baseArray, string[] removeKeys, Func<T, string> getKeyFunc)
        {
            if (removeKeys?.Length > 0)
            {
                removeKeys = removeKeys.Select(k => k.ToLower()).ToArray();
                baseArray ??= Array.Empty<T>();

                baseArray = baseArray.Where(s => !removeKeys.Contains(getKeyFunc.Invoke(s).ToLower())).ToArray();
            }

            return baseArray;
        }

        /// <summary>
        /// Modifies matching items in place through ApplyObjectDiff, so the changes persist only
        /// when T is a reference type. Keys without a matching item are skipped.
        /// </summary>
        private T[] ApplyUpdate<T>(T[] baseArray, Dictionary<string, Dictionary<string, object>> updates, Func<T, string> getKeyFunc)
        {
            if (updates?.Count > 0)
            {
                foreach (var update in updates)
                {
                    var key = update.Key;
                    var item = baseArray.FirstOrDefault(s => string.Equals(getKeyFunc(s), key, StringComparison.CurrentCultureIgnoreCase));
                    if (item != null)
                    {
                        this.ApplyObjectDiff(item, update.Value);
                    }
                }

            }

            return baseArray;
        }

        /// <summary>
        /// Folds the diffs into one through JObject.Merge: nested objects merge recursively,
        /// scalars from later diffs replace earlier ones, null values in a later diff are ignored,
        /// and arrays are unioned without duplicates. Passing no diffs gives a new empty TObjDiff.
        /// </summary>
        public virtual TObjDiff MergeDiffs(params TObjDiff[] diffs)
        {
            var fulldiff = new TObjDiff();
            foreach (var diff in diffs)
            {
                var fullDiffObject = fulldiff.ToJObject();
                var objectDiff = diff.ToJObject();

                fullDiffObject.Merge(objectDiff,
                        new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Union });

                // Round-trips through JSON so that the next iteration starts from a TObjDiff
                // rebuilt from the merged object.
                fulldiff = fullDiffObject.ToJson().FromJson<TObjDiff>();
            }

            return fulldiff;
        }
        
        protected virtual T ApplyObjectDiff<T>(T obj, Dictionary<string, object> changes)
        {
            return obj;
        }

        /// <summary>
        /// Matches public instance properties by name, ignoring case, and returns null when no such
        /// property exists.
        /// </summary>
        protected PropertyInfo GetProperty(object obj, string propertyName)
        {
            return
                obj.GetType()
                    .GetProperty(propertyName, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
        }

        /// <summary>
        /// Strings are parsed with the target type's TypeDescriptor converter in the invariant
        /// culture, e.g. "12" becomes 12 for int. Other values go through Convert.ChangeType. For a
        /// generic value type such as Nullable&lt;int&gt;, the first type argument is the target,
        /// so a long 5 becomes an int 5.
        /// </summary>
        public static object ConvertToType(object value, Type type)
        {
            object result;
            switch (value)
            {
                case null:
                    result = null;
                    break;
                case string v:
                    result = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(v);
                    break;
                default:
                    result = type.IsValueType && type.IsGenericType
                        ? Convert.ChangeType(value, type.GetGenericArguments()[0])
                        : Convert.ChangeType(value, type);
                    break;
            }

            return result;
        }

        protected object ProcessArray<T>(object obj, string propertyName, IObjectChange<T> diff, Func<T, string> getKeyFunc) where T: class
        {
            var objProperty = this.GetProperty(obj, propertyName);

            if (objProperty == null)
            {
                return obj;
            }

            var baseValues = objProperty.GetValue(obj) as T[] ?? Array.Empty<T>();

            // Order matters: added items are in place before removals and updates, so a key that
            // is both added and removed ends up removed, and an added item can also be modified.
            baseValues = ApplyAdd(baseValues, diff.Added, getKeyFunc);
            baseValues = this.ApplyRemove(baseValues, diff.Removed, getKeyFunc);
            baseValues = this.ApplyUpdate(baseValues, diff.Modified, getKeyFunc);

            // A read-only property keeps its old array, but updates already applied in place to
            // its existing items still take effect.
            if (objProperty.CanWrite)
            {
                objProperty.SetValue(obj, baseValues);
            }


            return obj;
        }
        
        /// <summary>
        /// Returns default for null and for any value that is neither a generic type implementing
        /// IObjectChange&lt;T1&gt; nor a JObject.
        /// </summary>
        protected T GetDiff<T, T1>(object propertyValue) where T : IObjectChange<T1>, new()
        {
            T itemValue = default(T);
            if (propertyValue == null)
            {
                return itemValue;
            }

            var propertyValueType = propertyValue.GetType();

            if (propertyValueType.IsGenericType &&
                propertyValue.GetType().GetInterfaces().Contains(typeof(IObjectChange<T1>)))
            {
                itemValue = (T)propertyValue;
            }
            else if (propertyValueType == typeof(JObject))
            {
                ConvertJObjectToDiffChange((JObject)propertyValue, out itemValue);
            }

            return itemValue;
        }

        private static void ConvertJObjectToDiffChange<T>(JToken jObject, out T result)
        {
            result = default;

            if (jObject == null)
            {
                return;
            }

            try
            {
                // A JObject that cannot be converted leaves result at default, because the
                // exception is swallowed.
                result = jObject.ToObject<T>();
            }
            catch
            {
                // ignored
            }
        }
    }
}
