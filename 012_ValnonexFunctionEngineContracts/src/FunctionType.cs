namespace Valnonex.FunctionEngine.Contracts;

/// <summary>
/// Kind of function a task runs; singletons get their own host pool and log config key.
/// </summary>
public enum FunctionType
{
    Unknown = 0,
    Singleton,
}
