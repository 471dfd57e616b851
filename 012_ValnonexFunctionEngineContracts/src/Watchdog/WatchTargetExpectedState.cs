namespace Valnonex.FunctionEngine.Contracts.Watchdog;

/// <summary>
/// What the watchdog expects of a target: working, allowed to be quiet, or not running.
/// </summary>
public enum WatchTargetExpectedState
{
    Active = 0,
    Idle,
    Stopped,
}
