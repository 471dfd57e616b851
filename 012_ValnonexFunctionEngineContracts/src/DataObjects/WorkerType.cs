namespace Valnonex.FunctionEngine.Contracts.DataObjects;

/// <summary>
/// Resource class of the worker that runs a task.
/// </summary>
public enum WorkerType
{
    Isolated = 0,
    RealTime,
}
