// Stand-in for the application platform: journal entry kinds (value = the entry type number).
namespace Valnonex.Contracts.Platform.Data
{
    public enum JournalTypes
    {
        Type304 = 304
    }
}
