/*
 * Describes web service contracts: the operations of a service, and the structure of an entity, a
 * data definition or the columns of a data query.
 */
using Valnonex.Pandora.Contracts.EntityService;
using Valnonex.Pandora.Contracts.Help;
using Valnonex.Services.Description.Contracts;
using System;

namespace Valnonex.Pandora.Contracts
{
    public interface IWebServiceManager
    {
        WebApiOperation[] GetServiceOperations(Guid serviceId);
        ContractInfo GetEntityStructure(string entityName);
        ContractInfo GetDataDefinitionStructure(string dataDefinitionName);
        DataQueryContractInfo GetDataQueryColumns(Guid dataQueryId);
    }
}
