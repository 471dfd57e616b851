// Stand-in for the application platform.
namespace Valnonex.Contracts.Platform.Schema.DataContracts
{
    public class SchemaEntryDescriptor
    {
    }
}
