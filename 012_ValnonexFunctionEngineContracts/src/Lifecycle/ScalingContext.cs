namespace Valnonex.FunctionEngine.Contracts.Lifecycle;

/// <summary>
/// Immutable context passed to <see cref="IScalingStrategy.Decide"/>.
/// Contains all information the strategy needs to make a scaling decision.
/// The caller (BackgroundService) computes this atomically before each call.
/// </summary>
public sealed class ScalingContext
{
    /// <summary>
    /// Slot and executor counts describe the same moment; the strategy compares them with the
    /// configured min, max and threshold values.
    /// </summary>
    public int ActiveExecutors { get; set; }
    public int TotalSlots { get; set; }
    public int UsedSlots { get; set; }
    public int PendingQueueDepth { get; set; }
    public int VersionMismatchedTasks { get; set; }
    public int MaxExecutors { get; set; }
    public int MinExecutors { get; set; }
    public int ScaleUpQueueDepthThreshold { get; set; }
    public TimeSpan IdleTimeout { get; set; }

    /// <summary>
    /// Idle duration per executor ID. Only populated for alive,
    /// non-shutting-down executors — used by scale-down to find idle candidates.
    /// </summary>
    public Dictionary<int, TimeSpan> ExecutorIdleDurations { get; set; } = new();
}
