/*
 * Flat status record of one executor: its kind as text, an optional process id, used and maximum
 * slots, liveness and activity times.
 */
namespace Valnonex.FunctionEngine.Contracts.Lifecycle;

public sealed class ExecutorSnapshot
{
    public int Id { get; set; }
    public string Kind { get; set; } = null!;
    public int? ProcessId { get; set; }
    public int UsedSlots { get; set; }
    public int MaxSlots { get; set; }
    public bool IsAlive { get; set; }
    public DateTime RegisteredAt { get; set; }
    public DateTime LastActivityAt { get; set; }
}
