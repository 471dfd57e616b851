/*
 * Returns true when type is T itself, or implements an interface named IEnumerable and has T as
 * its first generic argument, as List<T> does. T[] has no generic arguments, so it returns false.
 */
using System;
using System.Linq;

namespace Valnonex.DWP.Workflows.BizLogic.Extensions
{
    public static class TypeExtensions
    {
        public static bool IsTypeOrCollectionType<T>(this Type type)
        {
            return type == typeof(T) ||
                   (Array.Exists(type.GetInterfaces(), i => i.Name == nameof(System.Collections.IEnumerable)) 
                    && type.GetGenericArguments().FirstOrDefault() == typeof(T));
        }
    }
}
