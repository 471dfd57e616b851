using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    /// <summary>
    /// The solution builder change observers when the configuration project module does not
    /// register its own: there are none, so releases are not recorded in a configuration project.
    /// Registered by the module configuration without overwriting an earlier registration.
    /// </summary>
    public class EmptySolutionBuilderChangeObserverFabric : ISolutionBuilderChangeObserverFabric
    {
        public IEnumerable<ISolutionBuilderChangeObserver> GetSolutionBuilderChangeObservers => Enumerable.Empty<ISolutionBuilderChangeObserver>();

        public void ForEach(Action<ISolutionBuilderChangeObserver> action)
        {
        }
    }
}
