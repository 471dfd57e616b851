/*
 * Declares the operations on binary components. These cover lookups by id or by either kind of
 * search criteria, assembly listings, registration in batches, activation and deactivation,
 * deletion, and property queries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
using Valnonex.ServiceRepository.Contracts;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Components.Monitoring;
using Valnonex.ServiceRepository.Contracts.Workflows;

namespace Valnonex.ServiceRepository.Contracts.ServiceContracts
{
    public interface IBinaryComponentService
    {
        BinaryComponentInfo[] GetComponentsByIds(Guid[] ids);
        RepositoryAssemblyInfo[] GetRepositoryAssemblyInfo(Guid[] ids);
        BinaryComponentInfo GetComponent(Guid componentId);
        /// <summary>
        /// The two GetComponents overloads differ only in the criteria type, so a caller passing
        /// null must cast it to pick one.
        /// </summary>
        BinaryComponentInfo[] GetComponents(AdvancedComponentSearchCreteria searchCreteria);
        BinaryComponentInfo[] GetComponents(ComponentSearchCreteria searchCreteria);
        string[] GetAssemblyNotRegisteredActivityTypes(Guid assemblyId);
        RepositoryAssemblyInfo[] GetAssemblies();
        FileVersion[] GetBinaryComponents();
        void Register(RegisterBinaryComponentInfo[] components);
        /// <summary>
        /// Takes a component fragment id, not a component id as GetComponent does.
        /// </summary>
        WorkflowComponentPropertyInfo[] GetComponentProperties(Guid componentFragmentId);
        void Activate(Guid componentId);
        void Deactivate(Guid componentId);
        void Delete(Guid componentId);
        bool HasComponent(Guid componentId);
        AssemblyInfo[] GetAllowedAssemblyNames();
    }
}
