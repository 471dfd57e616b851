// Stand-in for the application platform.
using System;
namespace Valnonex.Services.Client
{
    /// <summary>Runs a call against a service client of the given contract.</summary>
    public interface IServiceFactoryProvider
    {
        void Execute<TService>(Action<TService> call);

        TResult Execute<TService, TResult>(Func<TService, TResult> call);

        TResult ExecuteRest<TService, TResult>(Func<TService, TResult> call);
    }
}
