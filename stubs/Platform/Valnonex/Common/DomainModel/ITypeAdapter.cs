// Stand-in for the application platform: converts objects of one type into another.
namespace Valnonex.Common.DomainModel
{
    public interface ITypeAdapter
    {
        TTarget Adapt<TSource, TTarget>(TSource source);

        TTarget Adapt<TSource, TTarget>(TSource source, TTarget target);

        TTarget Adapt<TTarget>(object source);
    }
}
