namespace Valnonex.FunctionEngine.Contracts.Watchdog;

/// <summary>
/// Baseline mode of the watchdog.
/// </summary>
public enum WatchdogPolicyKind
{
    Default = 0,
    Disabled,
}
