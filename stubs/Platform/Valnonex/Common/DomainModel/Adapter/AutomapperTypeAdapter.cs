// Stand-in for the application platform: a type adapter over the registered AutoMapper profiles.
using System.Data;

namespace Valnonex.Common.DomainModel.Adapter
{
    /// <summary>
    /// Maps through the registry's mapper; a data row with no registered map is read by column
    /// names (<see cref="FromDataRowTypeConverter{T}"/>), an object without a map onto a data row
    /// is written by column names (<see cref="ToDataRowTypeConverter{T}"/>); any other object without a map is copied onto
    /// the target by property names.
    /// </summary>
    public class AutomapperTypeAdapter : ITypeAdapter
    {
        public TTarget Adapt<TSource, TTarget>(TSource source)
        {
            if (source is DataRow row && !HasMap(typeof(DataRow), typeof(TTarget)))
                return (TTarget)FromDataRowTypeConverter.Read(row, typeof(TTarget), string.Empty);
            return AutomapperTypeAdapterRegistry.Mapper.Map<TSource, TTarget>(source);
        }

        public TTarget Adapt<TSource, TTarget>(TSource source, TTarget target)
        {
            if (target is DataRow row && !HasMap(source.GetType(), typeof(DataRow)))
            {
                ToDataRowTypeConverter.Write(source, row);
                return target;
            }
            return (TTarget)AutomapperTypeAdapterRegistry.Mapper.Map(source, target, source.GetType(), target.GetType());
        }

        public TTarget Adapt<TTarget>(object source)
        {
            if (source is DataRow row && !HasMap(typeof(DataRow), typeof(TTarget)))
                return (TTarget)FromDataRowTypeConverter.Read(row, typeof(TTarget), string.Empty);
            if (IsUnmappedObject(source, typeof(TTarget)))
                return (TTarget)CopyByNames(source, typeof(TTarget));
            return AutomapperTypeAdapterRegistry.Mapper.Map<TTarget>(source);
        }

        /// <summary>An object (not a collection) for whose type no map is registered, onto a class it is not already (AutoMapper's dynamic maps).</summary>
        private static bool IsUnmappedObject(object source, System.Type target) =>
            source != null && !(source is System.Collections.IEnumerable) && !typeof(System.Collections.IEnumerable).IsAssignableFrom(target)
            && target.IsClass && !target.IsAbstract && target.GetConstructor(System.Type.EmptyTypes) != null
            && !target.IsAssignableFrom(source.GetType()) && !HasMap(source.GetType(), target);

        /// <summary>A new target with the source's readable properties copied to its writable properties of the same name and a compatible type.</summary>
        private static object CopyByNames(object source, System.Type target)
        {
            object result = System.Activator.CreateInstance(target);
            foreach (var to in target.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                var from = to.CanWrite ? source.GetType().GetProperty(to.Name, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance) : null;
                if (from != null && from.CanRead && from.GetIndexParameters().Length == 0 && to.PropertyType.IsAssignableFrom(from.PropertyType))
                    to.SetValue(result, from.GetValue(source));
            }
            return result;
        }

        private static bool HasMap(System.Type source, System.Type target)
        {
            return AutomapperTypeAdapterRegistry.Mapper.ConfigurationProvider.FindTypeMapFor(source, target) != null;
        }
    }
}
