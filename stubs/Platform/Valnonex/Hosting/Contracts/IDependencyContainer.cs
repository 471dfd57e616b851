// Stand-in for the application platform: the dependency container of the hosting layer.
using System;

namespace Valnonex.Hosting.Contracts
{
    /// <summary>
    /// Registrations. <c>overwrite</c> false keeps an earlier registration of the same service and
    /// name as the one <see cref="IDependencyResolver.Get{T}()"/> returns; every registration is
    /// still listed by GetAll.
    /// </summary>
    public interface IDependencyContainer
    {
        void RegisterType<TFrom, TTo>(bool overwrite = true) where TTo : TFrom;
        void RegisterType<TFrom, TTo>(string name, bool overwrite = true) where TTo : TFrom;
        void RegisterType<TFrom>(Func<IDependencyResolver, TFrom> factory, bool overwrite = true);
        void RegisterType<TFrom>(string name, Func<IDependencyResolver, TFrom> factory, bool overwrite = true);
        void RegisterType(Type from, Type to, string name = null, bool singleton = false, bool overwrite = true);
        void RegisterSingletonType<TFrom, TTo>(bool overwrite = true) where TTo : TFrom;
        void RegisterSingletonType<TFrom, TTo>(string name, bool overwrite = true) where TTo : TFrom;
        void RegisterSingletonType<TFrom>(Func<IDependencyResolver, TFrom> factory, bool overwrite = true);
        void RegisterSingletonType<TFrom>(string name, Func<IDependencyResolver, TFrom> factory, bool overwrite = true);
        void RegisterInstance<TFrom>(TFrom instance, bool overwrite = true);
        void RegisterInstance<TFrom>(string name, TFrom instance, bool overwrite = true);
    }
}
