namespace Valnonex.FunctionEngine.Contracts.Security;

/// <summary>
/// Why a token accessor stored a new access token.
/// </summary>
public enum RefreshReason
{
    Bootstrap = 0,
    Proactive,
    Reactive406,
}
