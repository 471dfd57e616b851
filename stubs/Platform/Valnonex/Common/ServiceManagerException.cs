// Stand-in for the application platform: the legacy service manager's error.
using System;

namespace Valnonex.Common
{
    public class ServiceManagerException : Exception
    {
        public ServiceManagerException(string message) : base(message)
        {
        }

        public ServiceManagerException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
