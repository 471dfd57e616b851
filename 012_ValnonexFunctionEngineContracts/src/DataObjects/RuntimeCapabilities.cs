namespace Valnonex.FunctionEngine.Contracts.DataObjects;

/// <summary>
/// Runtimes an assembly can be executed on. Unspecified means nothing is known and the
/// dispatcher takes the optimistic path.
/// </summary>
[Flags]
public enum RuntimeCapabilities
{
    Unspecified = 0,
    NetFrameworkWin = 1,
    NetCoreAll = 2,
    CrossPlatform = NetFrameworkWin | NetCoreAll,
}
