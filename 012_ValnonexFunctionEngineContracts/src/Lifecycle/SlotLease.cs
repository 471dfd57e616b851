/*
 * Tracks one task's claim on an executor slot for a limited time. State moves from Active to
 * Completed or Expired through compare-and-exchange on _state, so when callers race only one
 * transition wins. Reading State after ExpiresAt performs the expiry itself. Renew moves the
 * deadline only while the lease is active, and Dispose completes the lease.
 */
using System;

namespace Valnonex.FunctionEngine.Contracts.Lifecycle;

public sealed class SlotLease : IDisposable
{
    private int _state;

    public Guid LeaseId { get; }
    public Guid TaskId { get; }
    public int ExecutorId { get; }
    public DateTime AcquiredAt { get; }
    public DateTime ExpiresAt { get; private set; }

    public LeaseState State
    {
        get
        {
            var s = Volatile.Read(location: ref _state);
            if (s == (int)LeaseState.Completed) return LeaseState.Completed;
            if (s == (int)LeaseState.Expired) return LeaseState.Expired;
            // Expiry is lazy: with a 30-second TTL, the first read at 31 seconds flips the state
            // through TryExpire and reports Expired.
            if (DateTime.UtcNow >= ExpiresAt) { TryExpire(); return LeaseState.Expired; }
            return LeaseState.Active;
        }
    }

    public bool IsActive => State == LeaseState.Active;

    public SlotLease(Guid taskId, int executorId, TimeSpan ttl)
    {
        LeaseId = Guid.NewGuid();
        TaskId = taskId;
        ExecutorId = executorId;
        AcquiredAt = DateTime.UtcNow;
        ExpiresAt = AcquiredAt + ttl;
    }

    /// <summary>Atomically transition Active → Completed. Returns false if already terminal.</summary>
    public bool Complete()
    {
        // This pre-check also triggers the lazy expiry, so an overdue lease expires here instead
        // of completing.
        if (State != LeaseState.Active) return false;
        return System.Threading.Interlocked.CompareExchange(location1: ref _state, (int)LeaseState.Completed, (int)LeaseState.Active)
               == (int)LeaseState.Active;
    }

    /// <summary>Extends the lease TTL without changing state.</summary>
    public bool Renew(TimeSpan extension)
    {
        if (State != LeaseState.Active) return false;
        // The new deadline counts from the current time, not from the previous ExpiresAt.
        ExpiresAt = DateTime.UtcNow + extension;
        return true;
    }

    /// <summary>Atomically transition Active → Expired. Returns false if already terminal.</summary>
    public bool TryExpire()
    {
        return System.Threading.Interlocked.CompareExchange(location1: ref _state, (int)LeaseState.Expired, (int)LeaseState.Active)
               == (int)LeaseState.Active;
    }

    public void Dispose() => Complete();

    public override string ToString() =>
        $"Lease[{LeaseId:N}] Task={TaskId:N} Executor={ExecutorId} State={State}";
}
