// Stand-in for the application platform: the points at which entity behaviours run.
namespace Valnonex.Persistence.Contracts
{
    public enum EntityBehaviorEvent
    {
        Creating,
        Saving,
        Adding,
        Added,
        Modifing,
        Modified,
        Saved,
        Removing,
        Removed,
    }
}
