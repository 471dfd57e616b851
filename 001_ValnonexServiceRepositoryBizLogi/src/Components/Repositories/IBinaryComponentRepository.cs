/*
 * Storage for binary component records that joins the generic component repository with lookups
 * returning BinaryComponentInfo. One lookup takes a component id, and the others take a basic or
 * an advanced search criteria object.
 */
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.BizLogic.Persistence;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using System;

namespace Valnonex.ServiceRepository.BizLogic.Components.Repositories
{
    public interface IBinaryComponentRepository : IComponentRepository<BinaryComponentRecord>, IRepository<BinaryComponentRecord>
    {
        BinaryComponentInfo[] GetComponents(AdvancedComponentSearchCreteria advancedComponentSearchCreteria);
        BinaryComponentInfo[] GetComponents(ComponentSearchCreteria advancedComponentSearchCreteria);
        BinaryComponentInfo GetComponent(Guid componentId);
    }
}
