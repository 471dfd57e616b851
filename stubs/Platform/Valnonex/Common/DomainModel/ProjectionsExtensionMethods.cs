// Stand-in for the application platform: projections through the current type adapter.
namespace Valnonex.Common.DomainModel
{
    public static class ProjectionsExtensionMethods
    {
        public static TProjection ProjectedAs<TProjection>(this object item)
        {
            return TypeAdapterFactory.CreateAdapter().Adapt<TProjection>(item);
        }

        /// <summary>Projects the item onto an existing target (for example a data row).</summary>
        public static TProjection ProjectedAs<TProjection>(this object item, TProjection target)
        {
            return TypeAdapterFactory.CreateAdapter().Adapt(item, target);
        }
    }
}
