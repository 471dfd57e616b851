// Stand-in for the application platform: knows the "DownloadFile" operation.
using System;
using Valnonex.ServiceConnection.Contracts;

namespace Valnonex.ServiceConnection.BizLogic.Operations
{
    public class ServiceConnectionOperationProvider : IServiceConnectionOperationProvider
    {
        public object GetOperation(string name)
        {
            if (name == "DownloadFile") return new DownloadFileOperation();
            throw new ArgumentException("Unknown service connection operation " + name, nameof(name));
        }
    }
}
