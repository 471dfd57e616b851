/*
 * Looks up a localized string for a type and formats it with optional arguments. The object
 * overloads forward to the Type overloads, and the single-string and params overloads wrap their
 * arguments and forward to the IEnumerable overload, which does the work. That overload walks from
 * the given type up through its base types until a lookup counts as found.
 */
namespace Valnonex.ServiceRepository.BizLogic {
    using Valnonex.Resources;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public static class LocalizationHelper {
        public static string GetResourceString(this object instance, string key, string formatParams)
        {
            return GetResourceString(instance.GetType(), key, new string[] { formatParams });
        }

        public static string GetResourceString(this object instance, string key, params object[] formatParams)
        {
            return GetResourceString(instance.GetType(), key, formatParams);
        }

        public static string GetResourceString(this object instance, string key, IEnumerable formatParams)
        {
            return GetResourceString(instance.GetType(), key, formatParams);
        }

        /// <summary>
        /// A single string is wrapped in a one-element array because string is itself IEnumerable,
        /// and passing it on directly would format with its characters one by one.
        /// </summary>
        public static string GetResourceString(this Type instanceType, string key, string formatParams)
        {
            return GetResourceString(instanceType, key, new string[] { formatParams });
        }

        public static string GetResourceString(this Type instanceType, string key, params object[] formatParams)
        {
            // The cast selects the IEnumerable overload; without it this call would resolve back
            // to this same method.
            return GetResourceString(instanceType, key, (IEnumerable)formatParams);
        }

        public static string GetResourceString(this Type instanceType, string key, IEnumerable formatParams)
        {
            Type currentType = null;
            bool foundKey;
            string resource;
            do {
                // The first pass uses the given type and each later pass moves to its base type,
                // so the walk ends at object at most.
                currentType = currentType == null ? instanceType : currentType.BaseType;
                resource = GRM.GetString(currentType, key);
                // A result that contains the current type's name is treated as not found, and the
                // loop moves on to the base type.
                foundKey = !resource.Contains(currentType.ToString());
            } while (foundKey == false && currentType != typeof(object));

            // If no type in the chain matched, the text from the last lookup is returned without
            // formatting.
            if (foundKey == false) return resource;
            // Formatting runs only when at least one argument exists, so text with braces and no
            // arguments is returned unchanged.
            if (formatParams != null && formatParams.GetEnumerator().MoveNext())
                return string.Format(resource, formatParams.Cast<object>().ToArray());
            return resource;
        }
    }
}
