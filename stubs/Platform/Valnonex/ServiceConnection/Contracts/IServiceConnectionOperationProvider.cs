// Stand-in for the application platform: the operations of the service connections (calls to external systems).
namespace Valnonex.ServiceConnection.Contracts
{
    public interface IServiceConnectionOperationProvider
    {
        /// <summary>The operation of the given name; throws when there is none.</summary>
        object GetOperation(string name);
    }
}
