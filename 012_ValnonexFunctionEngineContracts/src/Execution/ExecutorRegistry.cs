namespace Valnonex.FunctionEngine.Contracts.Execution;

using FunctionEngine.Contracts.Execution;
using System.Collections.Concurrent;

#pragma warning disable CS8618

/// <summary>
/// Thread-safe in-memory registry of all executors that the dispatcher knows about.
///
/// Executors self-register on startup, send heartbeats, and self-unregister on
/// shutdown. The dispatcher does NOT manage executor lifecycles.
/// Entries in a terminal status that stopped longer than <see cref="RetentionPeriod"/>
/// ago are purged, at most every 30 seconds, on registration and listing.
/// </summary>
public sealed class ExecutorRegistry : IExecutorRegistry
{
    /// <summary>
    /// Terminal entries stay listed for five minutes after stopping before they are purged.
    /// </summary>
    private static readonly TimeSpan RetentionPeriod = TimeSpan.FromMinutes(5);

    /// <summary>
    /// Ids are matched case-insensitively, so GUID strings in different case refer to one entry.
    /// </summary>
    private readonly ConcurrentDictionary<string, ExecutorEntry> _entries = new(StringComparer.OrdinalIgnoreCase);
    private DateTime _lastPurge = DateTime.UtcNow;

    public ExecutorEntry Register(ExecutorEntry entry)
    {
        Purge();
        // Registering with an existing id replaces the earlier entry.
        _entries[entry.Id] = entry;
        return entry;
    }

    public bool TryGet(string id, out ExecutorEntry entry) => _entries.TryGetValue(id, out entry);

    /// <summary>
    /// Unknown ids are ignored; the updater mutates the stored entry in place without extra
    /// locking.
    /// </summary>
    public void Update(string id, Action<ExecutorEntry> updater)
    {
        if (_entries.TryGetValue(id, out var entry))
            updater(entry);
    }

    public void Remove(string id) => _entries.TryRemove(id, out _);

    public IReadOnlyList<ExecutorEntry> GetAll()
    {
        Purge();
        return _entries.Values.ToList();
    }

    private void Purge()
    {
        var now = DateTime.UtcNow;
        // Throttles purging to once every 30 seconds so frequent Register and GetAll calls do not
        // scan every time.
        if (now - _lastPurge < TimeSpan.FromSeconds(30)) return;
        _lastPurge = now;

        var cutoff = now - RetentionPeriod;
        // Enumerating a ConcurrentDictionary while removing from it does not throw.
        foreach (var kvp in _entries)
        {
            // Terminal entries without a StoppedAt time are never purged.
            if (kvp.Value.IsTerminal && kvp.Value.StoppedAt.HasValue
                && kvp.Value.StoppedAt.Value < cutoff)
            {
                _entries.TryRemove(kvp.Key, out _);
            }
        }
    }
}
#pragma warning restore CS8618
