// Stand-in for the application platform: hands the host's container to CommonServiceLocator.
using System;
using System.Collections.Generic;
using CommonServiceLocator;
using Valnonex.Hosting.Contracts;

namespace Stubs
{
    public sealed class ContainerServiceLocator : ServiceLocatorImplBase
    {
        private readonly IDependencyResolver _resolver;

        public ContainerServiceLocator(IDependencyResolver resolver)
        {
            _resolver = resolver;
        }

        protected override object DoGetInstance(Type serviceType, string key) => _resolver.Get(serviceType, key);

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType) => _resolver.GetAll(serviceType);
    }
}
