/*
 * Carries two filter arrays, Guids and names, with no logic of its own.
 */
using System;

namespace Valnonex.ServiceRepository.BizLogic.Components.RepositoryAssemblies
{
    public class AssemblySearchCriteria
    {
        public Guid[] Ids { get; set; }
        public String[] Names { get; set; }
    }
}
