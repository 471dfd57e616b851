// Stand-in for the application platform.
using System;
using Valnonex.Services.Description.Contracts.Operation;
namespace Valnonex.Contracts.Platform.Connector
{
    public interface IGenericConnectorService
    {
        OperationDescriptionProxy GetOperationDescription(Guid operationId);

        /// <summary>Turns on the connector configuration (its imports start running).</summary>
        void Enable(Guid connectorConfigurationId);
    }
}
