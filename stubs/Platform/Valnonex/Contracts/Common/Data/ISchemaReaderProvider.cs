// Stand-in for the application platform: the schema reader service modules register for the host.
namespace Valnonex.Contracts.Common.Data
{
    public interface ISchemaReaderProvider
    {
    }
}
