/*
 * Carries a dispatcher status summary: executor, slot and lease counts, the last reconciliation
 * time and scaling decision, and one ExecutorSnapshot per executor.
 */
namespace Valnonex.FunctionEngine.Contracts.Lifecycle;

public sealed class DispatcherStatusSnapshot
{
    public int TotalExecutors { get; set; }
    public int TotalSlots { get; set; }
    public int AvailableSlots { get; set; }
    public int SlotCapacityPercent { get; set; }
    public int ActiveLeases { get; set; }
    public int ExpiredLeases { get; set; }
    public DateTime LastReconciliationAt { get; set; }
    public string? LastScalingDecision { get; set; }
    /// <summary>
    /// Starts as an empty list, so callers can add entries without creating it first.
    /// </summary>
    public List<ExecutorSnapshot> Executors { get; set; } = [];
}
