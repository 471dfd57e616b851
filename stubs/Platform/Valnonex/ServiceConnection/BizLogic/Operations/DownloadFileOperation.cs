// Stand-in for the application platform: downloads a file through a service connection (HTTP GET; the connection's
// base address comes from the setting "ServiceConnection.{connectionId}" and must be on this machine).
using System;
using System.Net.Http;

namespace Valnonex.ServiceConnection.BizLogic.Operations
{
    public class DownloadFileOperation
    {
        public DownloadFileResult Execute(Guid connectionId, string fileLink)
        {
            string baseAddress = Stubs.StubSettings.Get("ServiceConnection." + connectionId);
            if (string.IsNullOrEmpty(baseAddress))
                throw new InvalidOperationException("Service connection " + connectionId + " is not configured.");
            using (var client = new HttpClient { BaseAddress = new Uri(baseAddress) })
                return new DownloadFileResult(client.GetAsync(fileLink).Result);
        }

        public class DownloadFileResult
        {
            public DownloadFileResult(HttpResponseMessage response)
            {
                Response = response;
            }

            public HttpResponseMessage Response { get; }
        }
    }
}
