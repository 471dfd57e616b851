// Stand-in for the application platform: marks the class that implements a service contract.
using System;

namespace Valnonex.Hosting.Contracts
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class PandoraServiceImplAttribute : Attribute
    {
        public PandoraServiceImplAttribute(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; }
    }
}
