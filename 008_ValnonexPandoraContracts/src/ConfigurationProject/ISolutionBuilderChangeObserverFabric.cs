/*
 * Exposes a set of ISolutionBuilderChangeObserver instances in two ways: as an enumerable
 * property, and through ForEach, which takes an Action over a single observer.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public interface ISolutionBuilderChangeObserverFabric
    { 
        IEnumerable<ISolutionBuilderChangeObserver> GetSolutionBuilderChangeObservers { get; }

        void ForEach(Action<ISolutionBuilderChangeObserver> action);
    }
}
