// Stand-in for the application platform.
namespace Valnonex.Data.Asql
{
    public interface IAsqlMetadataProvider
    {
    }
}
