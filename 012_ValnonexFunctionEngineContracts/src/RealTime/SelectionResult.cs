/*
 * Outcome of a compatibility check: either the shared Compatible instance with no reason, or an
 * Incompatible result carrying the reason text. The constructor is private, so these two are the
 * only ways to build one.
 */
namespace Valnonex.FunctionEngine.Contracts.RealTime;

/// <summary>
/// Ergebnis einer Assembly-Kompatibilitätsprüfung zwischen einem <see cref="FunctionTask"/>
/// und einem <see cref="RealTimeExecutor"/>.
/// </summary>
public sealed class SelectionResult
{
    /// <summary>
    /// One shared instance serves every compatible result.
    /// </summary>
    public static readonly SelectionResult Compatible = new(isCompatible: true, reason: null);

    private SelectionResult(bool isCompatible, string? reason = null)
    {
        IsCompatible = isCompatible;
        Reason = reason;
    }

    public bool IsCompatible { get; }
    public string? Reason { get; }

    public static SelectionResult Incompatible(string reason) => new(isCompatible: false, reason: reason);

    public override string ToString() => IsCompatible
        ? "Compatible"
        : $"Incompatible: {Reason}";
}
