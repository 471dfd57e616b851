// Stand-in for the application platform: a type adapter over the registered AutoMapper profiles.
using System.Data;

namespace Valnonex.Common.DomainModel.Adapter
{
    /// <summary>
    /// Maps through the registry's mapper; a data row with no registered map is read by column
    /// names (<see cref="FromDataRowTypeConverter{T}"/>), an object without a map onto a data row
    /// is written by column names (<see cref="ToDataRowTypeConverter{T}"/>).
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
            return AutomapperTypeAdapterRegistry.Mapper.Map<TTarget>(source);
        }

        private static bool HasMap(System.Type source, System.Type target)
        {
            return AutomapperTypeAdapterRegistry.Mapper.ConfigurationProvider.FindTypeMapFor(source, target) != null;
        }
    }
}
