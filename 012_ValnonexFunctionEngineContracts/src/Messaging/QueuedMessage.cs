using System;

namespace Valnonex.FunctionEngine.Contracts.Messaging;

/// <summary>
/// Binds a message to the logical queue name it was read from.
///
/// <para><b>Why this exists:</b> <see cref="IQueueRepository"/> is a shared,
/// thread-safe, pool-independent object. A message pool can read from
/// several queues ("merge pools"), so the worker must know <i>which</i>
/// queue each message came from — otherwise it cannot be dispatched to the
/// right queue's <see cref="IMessagePipeline"/>.</para>
///
/// <para>This wrapper in the <em>transport layer</em> is the one sanctioned
/// place to carry the queue name. It exists only in the worker → message
/// pipeline flow. It is <b>not</b> an architecture wrapper: the
/// <see cref="IMessage"/> itself stays unchanged and is what the pipeline
/// and the domain see.
///
/// Two queues are named separately because only the pipeline knows the
/// translation between them:
/// <list type="bullet">
///   <item><description><see cref="SourceQueueName"/>: the queue the
///   message was consumed from (set by the worker).</description></item>
///   <item><description><see cref="Message"/>.QueueName: the queue the
///   message should be processed through from now on — after an optional
///   requeue the pipeline may rewrite it.</description></item>
/// </list>
/// </para>
/// </summary>
public class QueuedMessage
{
    /// <summary>
    /// Both arguments are required; a null message or queue name throws immediately so dispatch
    /// never sees an unroutable message.
    /// </summary>
    public QueuedMessage(IMessage message, string sourceQueueName)
    {
        Message = message ?? throw new ArgumentNullException(nameof(message));
        // The source queue is fixed at construction; any later rewriting affects only
        // Message.QueueName.
        SourceQueueName = sourceQueueName ?? throw new ArgumentNullException(nameof(sourceQueueName));
    }

    /// <summary>
    /// The message itself — unchanged by the wrapper.
    /// </summary>
    public IMessage Message { get; }

    /// <summary>
    /// The logical queue this message was read from. Used by the pipeline's
    /// requeue logic to resolve the queue name to a
    /// <see cref="IMessagePipeline"/>.
    ///
    /// This is a named, logical queue (e.g. "RTSkype1"), deliberately not
    /// derived from <see cref="IMessage.RoutingKey"/>: when multiple pools
    /// read from different queues, deriving the queue from the routing key
    /// would have to map shared routing keys (like "ForWork") to exactly one
    /// queue — which is not possible.
    /// </summary>
    public string SourceQueueName { get; }
}
