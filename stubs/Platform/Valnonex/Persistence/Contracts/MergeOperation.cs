// Stand-in for the application platform: the kind of a merge change.
namespace Valnonex.Persistence.Contracts
{
    public enum MergeOperation
    {
        Update = 0,
        Add,
        Remove,
    }
}
