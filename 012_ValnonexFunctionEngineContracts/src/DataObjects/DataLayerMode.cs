namespace Valnonex.FunctionEngine.Contracts.DataObjects;

/// <summary>
/// How much of the data layer a task loads; drives its estimated memory peak.
/// </summary>
public enum DataLayerMode
{
    None = 0,
    Minimal,
    Gdi,
    Full,
}
