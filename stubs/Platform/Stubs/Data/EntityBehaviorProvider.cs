// Stand-in for the application platform: the entity behaviours registered by the modules.
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Stubs.Data
{
    /// <summary>Keeps the behaviours by key; entity behaviours run on saves, other kinds (delete behaviours) are handed out by GetRegistered.
    /// A behaviour registered as Lazy&lt;object&gt; (module configs) is built on first use.</summary>
    public class EntityBehaviorProvider : IEntityBehaviorProvider
    {
        private readonly List<IEntityBehavior> _global = new List<IEntityBehavior>();
        private readonly List<KeyValuePair<string, object>> _keyed = new List<KeyValuePair<string, object>>();

        public void Register<T>(IEntityBehavior<T> behavior, string key) where T : DbRecord => Register((object)behavior, key);

        public void Register(object behavior, string key)
        {
            if (behavior == null) throw new ArgumentNullException(nameof(behavior));
            lock (_keyed) _keyed.Add(new KeyValuePair<string, object>(key ?? string.Empty, behavior));
        }

        public void RegisterGlobal(IEntityBehavior behavior)
        {
            lock (_keyed) _global.Add(behavior ?? throw new ArgumentNullException(nameof(behavior)));
        }

        public IEnumerable<IEntityBehavior> GetBehaviors(string key)
        {
            lock (_keyed)
                return _global.Concat(GetRegistered(key).OfType<IEntityBehavior>()).ToList();
        }

        public IEnumerable<object> GetRegistered(string key)
        {
            lock (_keyed)
                return _keyed.Where(p => string.Equals(p.Key, key, StringComparison.OrdinalIgnoreCase)).Select(p => p.Value is Lazy<object> lazy ? lazy.Value : p.Value).ToList();
        }
    }
}
