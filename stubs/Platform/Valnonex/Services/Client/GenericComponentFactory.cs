// Stand-in for the application platform: calls a component of the application server (here: the one registered in the host's container).
using System;
using Valnonex.Hosting.Contracts;

namespace Valnonex.Services.Client
{
    public static class GenericComponentFactory
    {
        public static TResult Execute<T, TResult>(Func<T, TResult> call)
        {
            return call(ContainerFactory.Resolver.Get<T>());
        }
    }
}
