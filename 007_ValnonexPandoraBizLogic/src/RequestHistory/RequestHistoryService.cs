using System;
using System.Collections.Concurrent;
using Valnonex.Pandora.Contracts.RequestHistory;

namespace Valnonex.Pandora.BizLogic
{
    /// <summary>Keeps the last response given to each request (by its descriptor) with the time it was stored.</summary>
    public class RequestHistoryService : IRequestHistoryService
    {
        private readonly ConcurrentDictionary<string, RequestHistoryResponse> _history =
            new ConcurrentDictionary<string, RequestHistoryResponse>(StringComparer.Ordinal);

        public void Add(string requestDescriptor, string response)
        {
            _history[requestDescriptor] = new RequestHistoryResponse { Value = response, RequestDate = DateTime.UtcNow };
        }

        public RequestHistoryResponse Get(string requestDescriptor) =>
            _history.TryGetValue(requestDescriptor, out RequestHistoryResponse response) ? response : null;
    }
}
