/*
 * Declares storing a response string under a request descriptor, and getting a
 * RequestHistoryResponse for a descriptor.
 */
namespace Valnonex.Pandora.Contracts.RequestHistory
{
    public interface IRequestHistoryService
    {
        void Add(string requestDescriptor, string response);
        RequestHistoryResponse Get(string requestDescriptor);
    }
}
