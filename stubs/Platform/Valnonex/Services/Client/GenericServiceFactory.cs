// Stand-in for the application platform: calls a service of the application server (here: the one registered in the host's container).
using System;
using Valnonex.Hosting.Contracts;

namespace Valnonex.Services.Client
{
    public static class GenericServiceFactory
    {
        public static void Execute<T>(Action<T> call)
        {
            call(ContainerFactory.Resolver.Get<T>());
        }

        public static TResult Execute<T, TResult>(Func<T, TResult> call)
        {
            return call(ContainerFactory.Resolver.Get<T>());
        }

        /// <summary>The same call through the REST endpoint of the service (the same in-process service here).</summary>
        public static void ExecuteRest<T>(Action<T> call)
        {
            Execute(call);
        }
    }
}
