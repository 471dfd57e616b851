// Stand-in for the application platform: the cloud service connection of the stand-in, sending every request for the service's host and port to the configured address (the local replacement speaks plain HTTP).
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Valnonex.Integration.Aurora.General
{
    public sealed class LocalAuroraHandler : DelegatingHandler
    {
        private readonly Uri _service;

        public LocalAuroraHandler(Uri service) : base(new HttpClientHandler())
        {
            _service = service;
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (request.RequestUri.IsAbsoluteUri && request.RequestUri.Host == _service.Host && request.RequestUri.Port == _service.Port)
                request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = _service.Scheme, Port = _service.Port }.Uri;
            return base.SendAsync(request, cancellationToken);
        }
    }
}
