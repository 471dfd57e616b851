/*
 * Plain record pairing an assembly's Guid with the Guid of an assembly it depends on.
 */
using System;
using System.Data.SqlClient;

namespace Valnonex.ServiceRepository.BizLogic.Components.RepositoryAssemblies
{
    public class AssemblyRelation
    {
        public Guid Id;
        public Guid AssemblyId;
        public Guid DependsOnAssemblyId;
    }
}
