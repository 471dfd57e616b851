// Stand-in for the application platform.
using System;
using Valnonex.Hosting.Contracts;
namespace Valnonex.Services.Client
{
    /// <summary>
    /// Resolves the service client from the host's container, so calls reach the in-process
    /// implementation registered for the contract.
    /// </summary>
    public class ServiceFactoryProvider : IServiceFactoryProvider
    {
        public ServiceFactoryProvider(ICredentialsProvider credentialsProvider)
        {
            CredentialsProvider = credentialsProvider;
        }

        public ICredentialsProvider CredentialsProvider { get; }

        public void Execute<TService>(Action<TService> call) => call(Resolve<TService>());

        public TResult Execute<TService, TResult>(Func<TService, TResult> call) => call(Resolve<TService>());

        public TResult ExecuteRest<TService, TResult>(Func<TService, TResult> call) => call(Resolve<TService>());

        private static TService Resolve<TService>()
        {
            if (ContainerFactory.Resolver == null)
                throw new InvalidOperationException("No service host is running for " + typeof(TService).Name + ".");
            return ContainerFactory.Resolver.Get<TService>();
        }
    }
}
