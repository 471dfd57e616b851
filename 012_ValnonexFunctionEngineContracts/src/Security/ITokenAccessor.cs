namespace Valnonex.FunctionEngine.Contracts.Security;

/// <summary>
/// Source of the bearer token for authorized calls.
/// </summary>
public interface ITokenAccessor
{
    /// <summary>Current access token, refreshed first when it is about to expire.</summary>
    string Token { get; }

    /// <summary>Obtains a new access token now (e.g. after the server refused the current one).</summary>
    void Refresh();
}
