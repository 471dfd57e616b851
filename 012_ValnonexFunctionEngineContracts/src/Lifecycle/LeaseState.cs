namespace Valnonex.FunctionEngine.Contracts.Lifecycle;

/// <summary>
/// State of a <see cref="SlotLease"/>; Active is the initial state.
/// </summary>
public enum LeaseState
{
    Active = 0,
    Completed = 1,
    Expired = 2,
}
