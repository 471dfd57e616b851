/*
 * Immutable value record of one realtime executor's liveness, slot usage, pool name and memory.
 */
namespace Valnonex.FunctionEngine.Contracts.RealTime;

public sealed record RealTimeExecutorSnapshot(
    int Id,
    bool IsAlive,
    int TotalSlots,
    int AvailableSlots,
    DateTimeOffset? LastTaskCompletionUtc,
    string? PoolName,
    long MemoryBytes);
