// Stand-in for the application platform: the registry of configuration readers, one per type.
using System;
using System.Collections.Concurrent;

namespace Valnonex.Common.Configuration
{
    public class ConfigurationDataLayerFactory
    {
        public static ConfigurationDataLayerFactory Instance { get; } = new ConfigurationDataLayerFactory();

        private readonly ConcurrentDictionary<Type, object> _readers = new ConcurrentDictionary<Type, object>();

        /// <summary>The registered reader of type T; the given one is registered when there is none.</summary>
        public T GetOrAdd<T>(T reader) where T : class => (T)_readers.GetOrAdd(typeof(T), reader);

        public T Get<T>() where T : class => _readers.TryGetValue(typeof(T), out object reader) ? (T)reader : null;
    }
}
