namespace Valnonex.FunctionEngine.Contracts.DataObjects;

#pragma warning disable CS8618

/// <summary>
/// Management command dispatched via the normal task queue to dispatcher pools
/// (e.g. DispatcherPool). Travels through Exchange like business tasks but is
/// processed by an isolated dispatcher worker instead of a function executor.
/// </summary>
public class DispatcherCommandTask
{
    /// <summary>TaskType string value for dispatcher command tasks.</summary>
    public const string TaskTypeDispatcher = "WorkerCommand";
    /// <summary>
    /// Task type values are compared as raw strings, so changing them breaks senders that use the
    /// old text.
    /// </summary>
    public const string TaskTypeSuspending = "Suspending";

    public const string CmdWatchdogDisable = "watchdog:disable";
    public const string CmdWatchdogEnable = "watchdog:enable";

    /// <summary>
    /// These command names are readonly fields, not constants, so they cannot appear in switch case
    /// labels.
    /// </summary>
    public static readonly string CmdRestartApps = "RestartApplications";
    public static readonly string CmdForcedRestart = "HardRestart";
    public static readonly string CmdSuspend = "Suspend";
    public static readonly string CmdResume = "Resume";

    public string Command { get; set; }
    public Guid[]? RestartApplications { get; set; }
    public Guid ProcessId { get; set; }
}

#pragma warning restore CS8618
