// Stand-in for the application platform: projection of objects onto another type by property names.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Valnonex.Common.DomainModel
{
    public static class ProjectionExtensions
    {
        /// <summary>A new T for each item, with the item's readable properties copied to T's writable properties of the same name and a compatible type.</summary>
        public static IEnumerable<T> ProjectedAs<T>(this IEnumerable source) where T : new()
        {
            foreach (object item in source)
            {
                if (item == null) { yield return default(T); continue; }
                var target = new T();
                foreach (PropertyInfo to in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite))
                {
                    PropertyInfo from = item.GetType().GetProperty(to.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (from != null && from.CanRead && to.PropertyType.IsAssignableFrom(from.PropertyType))
                        to.SetValue(target, from.GetValue(item));
                }
                yield return target;
            }
        }
    }
}
