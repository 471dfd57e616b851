namespace Valnonex.FunctionEngine.Contracts.Messaging;

/// <summary>
/// A message as the pipeline and the domain see it.
/// </summary>
public interface IMessage
{
    /// <summary>Queue the message is processed through; the pipeline may rewrite it on requeue.</summary>
    string QueueName { get; set; }

    /// <summary>Routing key the message was published with (may be shared by several queues).</summary>
    string RoutingKey { get; }
}
