namespace Valnonex.FunctionEngine.Contracts.Hosting;

/// <summary>
/// State of the function app host an executor runs for one function type.
/// </summary>
public enum FunctionAppHostState
{
    Starting = 0,
    Running,
    Suspending,
    Stopped,
}
