// Stand-in for the application platform: a failed call through a service connection.
using System;
using System.Net;

namespace Valnonex.ServiceConnection.Contracts
{
    public class ServiceConnectionException : Exception
    {
        public ServiceConnectionException(string message) : base(message)
        {
        }

        public ServiceConnectionException(HttpStatusCode statusCode, string message) : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode? StatusCode { get; }
    }
}
