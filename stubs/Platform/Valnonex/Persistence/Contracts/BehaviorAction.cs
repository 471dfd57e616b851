// Stand-in for the application platform: what a save or removal does.
namespace Valnonex.Persistence.Contracts
{
    public enum BehaviorAction
    {
        None = 0,
        Add = 1,
        Insert = 1,
        Update = 2,
        Modifying = 2,
        Save = 3,
        Delta = 4,
        Remove = 5,
        Get = 6,
    }
}
