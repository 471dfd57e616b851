// Stand-in for the application platform: which store a schema context reads (the stand-in data layer has one store).
namespace Valnonex.DataLayer.Persistence
{
    public enum ArchiveContext
    {
        Default,
        Archive
    }
}
