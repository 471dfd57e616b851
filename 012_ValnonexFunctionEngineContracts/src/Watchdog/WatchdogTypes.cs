using System;
using System.Collections.Generic;

namespace Valnonex.FunctionEngine.Contracts.Watchdog;

/// <summary>
/// Host-global heartbeat snapshot maintained by the Watchdog Background Service.
/// 
/// LastIterationUtc:
///   UTC timestamp of the most recent watchdog iteration start.
///   Null if the watchdog has not completed its first iteration yet
///   (e.g. directly after host start).
/// 
/// LastProgressUtc:
///   UTC timestamp of the last iteration that was considered functionally alive
///   (at least one non-stale poller OR realtime executor).
///   Null if no iteration has been alive yet.
/// </summary>
public sealed record WatchdogHeartbeatSnapshot(
    DateTimeOffset? LastIterationUtc,
    DateTimeOffset? LastProgressUtc);

/// <summary>
/// Per-host escalation cooldown state.
/// 
/// LastFiredUtc:
///   Dictionary that maps "(WatchTargetId,EscalationStep)" to the UTC timestamp
///   of the last escalation action, used to prevent floods.
/// </summary>
public sealed record EscalationSnapshot(
    IReadOnlyDictionary<(WatchTargetId TargetId, EscalationStep Step), DateTimeOffset> LastFiredUtc);

/// <summary>
/// Watchdog view of a single watched target (poller, executor, remote resource).
/// Supports liveness checks and improves operator diagnostics.
/// </summary>
public readonly record struct WatchTargetId(string Value)
{
    /// <summary>Returns the raw target key.</summary>
    public override string ToString() => Value;

    /// <summary>Well-known string constants for <see cref="WatchTargetId"/>.</summary>
    public static class Names
    {
        /// <summary>Watch target key for the in-memory realtime poller.</summary>
        public const string InMemoryRtPoller = "poll.inmem-rt";
        /// <summary>Watch target key for the database realtime poller.</summary>
        public const string DbRtPoller       = "poll.db-rt";
        /// <summary>Watch target key for the ISO poller.</summary>
        public const string IsoPoller        = "poll.iso";
        /// <summary>Watch target key for the realtime executor.</summary>
        public const string RealtimeExecutor = "executor.realtime";
        /// <summary>Watch target key for the M42 HTTP client.</summary>
        public const string M42HttpClient    = "http.m42services";
    }
}

/// <summary>
/// Point-in-time heartbeat snapshot for a single watched target.
/// </summary>
public sealed record WatchTargetSnapshot(
    WatchTargetId TargetId,
    DateTimeOffset? LastIterationUtc,
    DateTimeOffset? LastProgressUtc,
    WatchTargetExpectedState ExpectedState,
    string? DiagnosticTag);
