namespace Valnonex.FunctionEngine.Contracts.Reservation;

/// <summary>
/// Outcome of an <see cref="AllowRequest"/>.
/// </summary>
public enum Allowance
{
    Allowed = 0,
    Rejected,
}
