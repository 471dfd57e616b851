// Stand-in for the application platform.
namespace Valnonex.Contracts.Platform.Data
{
    public interface IObjectService
    {
        JsonDataRow[] GetFragmentList(string dataDefinition, string where, string columns, int start, int count, string orderBy);
    }
}
