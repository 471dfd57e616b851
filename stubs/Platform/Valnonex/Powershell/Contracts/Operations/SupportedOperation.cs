// Stand-in for the application platform.
namespace Valnonex.Powershell.Contracts.Operations
{
    /// <summary>What a scripted operation returns; the values are those of OperationType (Read, List).</summary>
    public enum SupportedOperation : byte
    {
        None = 0,
        GetSingle = 1,
        GetList = 2
    }
}
