using Valnonex.FunctionEngine.Contracts.Hosting;

namespace Valnonex.FunctionEngine.Contracts.Execution;

using System;
using System.Collections.Generic;

#pragma warning disable CS8618

/// <summary>
/// Heartbeat payload sent by an executor; the assembly dictionaries are keyed by assembly name.
/// </summary>
public class ExecutorStatus
{
    public int ProcessId { get; set; }
    public bool IsAvailable { get; set; }
    public long MemoryUsedInBytes { get; set; }
    public DateTime Timestamp { get; set; }
    public int ActiveTasks { get; set; }
    public int MaxParallelism { get; set; }
    /// <summary>
    /// Name-to-version map; AssemblyIdentity.ConvertToList can turn it into typed identities.
    /// </summary>
    public Dictionary<string, string> LoadedAssemblies { get; set; } = new();
    public Dictionary<string, string> AssemblyLocations { get; set; } = new();
    public Dictionary<string, string> AssemblyTargets { get; set; } = new();

    /// <summary>
    /// True when the executor is gracefully shutting down and has stopped accepting new tasks.
    /// The dispatcher uses this to pause polling but keep the heartbeat alive so in-flight
    /// tasks can complete before the process exits.
    /// </summary>
    public bool IsShuttingDown { get; set; } = false;

    /// <summary>
    /// Pro-Host-Disposition. Map: FunctionType → State.
    /// Re-aggregiert pro Heartbeat, NICHT kumulativ.
    /// Fehlende Keys = kein aktiver Host für diesen FunctionType.
    /// </summary>
    public Dictionary<FunctionType, Valnonex.FunctionEngine.Contracts.Hosting.FunctionAppHostState> HostStates { get; set; } = new();
}

#pragma warning restore CS8618
