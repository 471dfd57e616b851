/*
 * Immutable snapshot of one OS process for memory tracking: its id, a caller-given tag and mode,
 * an optional name, private memory in bytes and its start time in UTC.
 */
namespace Valnonex.FunctionEngine.Contracts.MemoryTracking;

public sealed class ProcessSample
{
    public ProcessSample(int processId, string tag, string mode, string? processName, long privateMemoryBytes, DateTime startTimeUtc)
    {
        ProcessId = processId;
        Tag = tag;
        Mode = mode;
        ProcessName = processName;
        PrivateMemoryBytes = privateMemoryBytes;
        StartTimeUtc = startTimeUtc;
    }

    public int ProcessId { get; }
    public string Tag { get; }
    public string Mode { get; }
    public string? ProcessName { get; }
    public long PrivateMemoryBytes { get; }
    public DateTime StartTimeUtc { get; }
    /// <summary>
    /// Recomputed on each read against the current UTC clock.
    /// </summary>
    public TimeSpan Age => DateTime.UtcNow - StartTimeUtc;
}
