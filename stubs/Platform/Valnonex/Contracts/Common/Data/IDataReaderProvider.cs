// Stand-in for the application platform: the data reader service modules register for the host.
namespace Valnonex.Contracts.Common.Data
{
    public interface IDataReaderProvider
    {
    }
}
