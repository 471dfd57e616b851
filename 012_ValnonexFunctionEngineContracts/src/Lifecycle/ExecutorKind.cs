namespace Valnonex.FunctionEngine.Contracts.Lifecycle;

/// <summary>
/// Realtime main executor or isolation sub-process.
/// </summary>
public enum ExecutorKind
{
    RealTime = 0,
    Isolation,
}
