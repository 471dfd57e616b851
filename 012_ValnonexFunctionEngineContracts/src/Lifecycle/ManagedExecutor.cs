namespace Valnonex.FunctionEngine.Contracts.Lifecycle;

/// <summary>
/// Dispatcher-side record of an executor; IsAlive starts true and changes only when a caller sets
/// it.
/// </summary>
public sealed class ManagedExecutor
{
    public ManagedExecutor(int id, ExecutorKind kind, int maxSlots, int? processId = null)
    {
        Id = id;
        Kind = kind;
        RegisteredAt = DateTime.UtcNow;
        LastActivityAt = DateTime.UtcNow;
        ProcessId = processId;
        MaxSlots = maxSlots;
        IsAlive = true;
    }

    public int Id { get; }
    public ExecutorKind Kind { get; }
    public DateTime RegisteredAt { get; }
    public DateTime LastActivityAt { get; set; }
    public int? ProcessId { get; set; }
    public int MaxSlots { get; }
    public bool IsAlive { get; set; }

    /// <summary>
    /// Checks whether the OS process this executor maps to has actually exited.
    /// Does NOT mutate <see cref="IsAlive"/> — consumers decide whether to
    /// treat an exited process as dead based on additional context (e.g.
    /// reconciliation needs in-flight tasks to complete first).
    /// </summary>
    public bool HasProcessExited()
    {
        // Without a process id there is nothing to check, so the executor is not reported as
        // exited.
        if (!ProcessId.HasValue)
            return false;

        try
        {
            var proc = System.Diagnostics.Process.GetProcessById(ProcessId.Value);
            return proc.HasExited;
        }
        catch (ArgumentException)
        {
            // GetProcessById throws ArgumentException when no process has that id, which counts as
            // exited.
            return true;
        }
        catch
        {
            // Any other failure, such as access being denied, is treated as still running to avoid
            // marking a live executor dead.
            return false;
        }
    }
}
