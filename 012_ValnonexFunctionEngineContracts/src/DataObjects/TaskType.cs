namespace Valnonex.FunctionEngine.Contracts.DataObjects;

/// <summary>
/// Runtime a function task is executed on.
/// </summary>
public enum TaskType
{
    FunctionNetCore = 0,
    FunctionNetFramework,
}
