namespace Valnonex.FunctionEngine.Contracts.Watchdog;

/// <summary>
/// Why the evaluator did not act on a crossed threshold.
/// </summary>
public enum SuppressReason
{
    WarmUp = 0,
    Cooldown,
    Disabled,
}
