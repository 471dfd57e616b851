// Stand-in for the application platform: the dependency resolver of the hosting layer.
using System;
using System.Collections.Generic;

namespace Valnonex.Hosting.Contracts
{
    public interface IDependencyResolver
    {
        T Get<T>();
        T Get<T>(string name);
        object Get(Type type);
        object Get(Type type, string name);
        IEnumerable<T> GetAll<T>();
        IEnumerable<object> GetAll(Type type);
        IEnumerable<T> TryGetAll<T>();
        bool IsRegistered<T>();
        bool IsRegistered(Type type);
        object Activate(Type type);
        T Activate<T>();
    }
}
