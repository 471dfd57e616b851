// Stand-in for the application platform.
namespace Valnonex.Contracts.Platform.Data
{
    public class JsonDataRow
    {
    }
}
