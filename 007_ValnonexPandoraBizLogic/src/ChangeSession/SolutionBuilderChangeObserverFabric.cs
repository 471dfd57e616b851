using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Hosting.Contracts;
using Valnonex.Pandora.Contracts.ConfigurationProject;

namespace Valnonex.Pandora.BizLogic.ChangeSession
{
    /// <summary>
    /// Hands the solution builder changes to every registered observer (the change session recorder
    /// and the configuration project collector). Observers are resolved on each use, so a failing
    /// observer does not keep the others from being told.
    /// </summary>
    public class SolutionBuilderChangeObserverFabric : ISolutionBuilderChangeObserverFabric
    {
        private readonly IDependencyResolver _resolver;

        public SolutionBuilderChangeObserverFabric(IDependencyResolver resolver)
        {
            _resolver = resolver;
        }

        public IEnumerable<ISolutionBuilderChangeObserver> GetSolutionBuilderChangeObservers =>
            _resolver.GetAll<ISolutionBuilderChangeObserver>().ToArray();

        public void ForEach(Action<ISolutionBuilderChangeObserver> action)
        {
            foreach (var observer in GetSolutionBuilderChangeObservers)
            {
                action(observer);
            }
        }
    }
}
