// Stand-in for the application platform.
using System;
using Valnonex.Services.Description.Contracts.Operation;
namespace Valnonex.Contracts.Platform.Connector
{
    public interface IGenericConnectorService
    {
        OperationDescriptionProxy GetOperationDescription(Guid operationId);
    }
}
