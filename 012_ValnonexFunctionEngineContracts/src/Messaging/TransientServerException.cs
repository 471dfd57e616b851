namespace Valnonex.FunctionEngine.Contracts.Messaging;

/// <summary>
/// Thrown when a server operation fails due to a transient condition (network
/// partition, database failover, Exchange condition_1/2/5 in the original code).
/// Callers SHOULD treat this as "retry later" and not surface it as a hard
/// error to the end user.
///
/// This lives in <c>Valnonex.FunctionEngine.Contracts</c> (rather than in the
/// executor) so that BOTH hosts (isolation-executor for the isolated pool and
/// the upcoming realtime-executor) and the host side (PipelineCallbackWorker)
/// can reference the same type without duplicating the definition.
/// </summary>
public sealed class TransientServerException : Exception
{
    /// <summary>
    /// Both constructors require a message so the retry log always says what failed.
    /// </summary>
    public TransientServerException(string message) : base(message) { }
    public TransientServerException(string message, Exception innerException) : base(message, innerException) { }
}
