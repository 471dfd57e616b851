namespace Valnonex.FunctionEngine.Contracts.DataObjects;

/// <summary>
/// Runtime family an assembly was compiled for, as read from its TargetFramework marker.
/// </summary>
public enum FrameworkKind
{
    Unknown = 0,
    NetFramework,
    NetCore,
    NetStandard,
}
