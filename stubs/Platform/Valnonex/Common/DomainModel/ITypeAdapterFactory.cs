// Stand-in for the application platform: makes type adapters.
namespace Valnonex.Common.DomainModel
{
    public interface ITypeAdapterFactory
    {
        ITypeAdapter Create();
    }
}
