namespace Valnonex.FunctionEngine.Contracts.Messaging;

using Valnonex.FunctionEngine.Contracts.DataObjects;

/// <summary>
/// Single source of truth for mapping worker resource classes (and optionally
/// function types) to executor log levels. Replaces the stringly-typed
/// <c>VALNONEX_LOG_CONFIG</c> strings previously built in PipelineCallbackWorker.
///
/// The log target (<c>VALNONEX_LOG_TARGET</c>) remains orthogonal — it is
/// derived from <see cref="FunctionTask.TaskType"/> via
/// <see cref="GetLogTarget"/> and propagated as its own env var; it does
/// NOT participate in the config key.
/// </summary>
public static class ExecutorLogConfigProvider
{
    /// <summary>Environment variable the executor reads for its log config key.</summary>
    public const string EnvVarName = "VALNONEX_LOG_CONFIG";

    /// <summary>Environment variable the executor reads for its log target suffix.</summary>
    public const string TargetEnvVarName = "VALNONEX_LOG_TARGET";

    /// <summary>
    /// Compute the log config key for the given worker class and function
    /// type. Singletons get their own key (which the executor's
    /// <c>ExecutorFunctionAppHostFactory</c> maps to
    /// <c>FunctionAppHostPool.ForSingletons()</c> via hard conditional) so
    /// their log level can be configured independently from the normal
    /// IsolatedFunction pool.
    /// </summary>
    public static string GetConfigKey(WorkerType workerType, FunctionType functionType = FunctionType.Unknown)
    {
        // Singleton wins over the worker class: a singleton on a RealTime worker still gets
        // "Singleton".
        if (functionType == FunctionType.Singleton)
            return "Singleton";

        // Every worker class other than RealTime falls back to "Isolated".
        return workerType == WorkerType.RealTime ? "RealTime" : "Isolated";
    }

    /// <summary>
    /// Derive the log target suffix from the task type, for symmetry with
    /// the legacy string-based forwarding.
    /// </summary>
    public static string GetLogTarget(TaskType taskType) =>
        taskType == TaskType.FunctionNetFramework ? "|FX" : "";
}
