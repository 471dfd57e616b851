namespace Valnonex.FunctionEngine.Contracts.Lifecycle;

/// <summary>
/// Lifecycle operation a <see cref="ScalingDecision"/> asks for.
/// </summary>
public enum ScalingAction
{
    None = 0,
    ScaleUp,
    ScaleDown,
}
