/*
 * Keeps one ArgumentFactory<T> per type T, created by reflection on first request and reused
 * afterwards. The ConcurrentDictionary lets threads share the cache.
 */
using Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.Argument.Base;
using System;
using System.Collections.Concurrent;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.Argument
{
    public static class ArgumentFactoryCollection
    {
        private static readonly ConcurrentDictionary<Type, ArgumentAbstractFactory> Factories = new ConcurrentDictionary<Type, ArgumentAbstractFactory>();

        public static ArgumentAbstractFactory Factory<T>()
        {
            return Factories.GetOrAdd(typeof(T), (type) =>
            {
                // Under contention GetOrAdd may build more than one factory, but only one is
                // stored and returned.
                var genericType = typeof(ArgumentFactory<>).MakeGenericType(type);
                return (ArgumentAbstractFactory)Activator.CreateInstance(genericType);
            });
        }
    }
}
