namespace Valnonex.FunctionEngine.Contracts.Execution;

/// <summary>
/// Registry of the executors the dispatcher knows about.
/// </summary>
public interface IExecutorRegistry
{
    ExecutorEntry Register(ExecutorEntry entry);
    bool TryGet(string id, out ExecutorEntry entry);
    void Update(string id, Action<ExecutorEntry> updater);
    void Remove(string id);
    IReadOnlyList<ExecutorEntry> GetAll();
}
