namespace Valnonex.FunctionEngine.Contracts.Lifecycle;

/// <summary>
/// The decision returned by an <see cref="IScalingStrategy"/> after evaluating
/// a <see cref="ScalingContext"/>. The <see cref="Action"/> tells the
/// <c>BackgroundService</c> which lifecycle operation to perform.
///
/// ScaleDown carries a mandatory <see cref="TargetExecutorId"/> — the specific
/// executor to stop. If no eligible executor exists, the decision is downgraded
/// to <see cref="NoAction"/> by the strategy itself.
/// </summary>
public sealed class ScalingDecision
{
    /// <summary>
    /// TargetExecutorId is set only for ScaleDown; it is null for None and ScaleUp.
    /// </summary>
    public ScalingAction Action { get; }
    public string Reason { get; }
    public int? TargetExecutorId { get; }

    private ScalingDecision(ScalingAction action, string reason, int? targetExecutorId = null)
    {
        Action = action;
        Reason = reason;
        TargetExecutorId = targetExecutorId;
    }

    /// <summary>
    /// Shared instance for the no-op outcome; ToString prints "None" without the reason.
    /// </summary>
    public static readonly ScalingDecision NoAction = new(ScalingAction.None, "No scaling needed");

    public static ScalingDecision ScaleUp(string reason) =>
        new(ScalingAction.ScaleUp, reason);

    /// <summary>
    /// A target id is mandatory here so the lifecycle service knows exactly which executor to stop.
    /// </summary>
    public static ScalingDecision ScaleDown(string reason, int targetExecutorId) =>
        new(ScalingAction.ScaleDown, reason, targetExecutorId);

    public override string ToString() =>
        Action == ScalingAction.None ? "None" : $"{Action}: {Reason}";
}
