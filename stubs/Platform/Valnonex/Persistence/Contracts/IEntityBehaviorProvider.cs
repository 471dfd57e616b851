// Stand-in for the application platform: the registry of entity behaviours.
using System.Collections.Generic;

namespace Valnonex.Persistence.Contracts
{
    public interface IEntityBehaviorProvider
    {
        /// <summary>Runs the behaviour for records of the type (or class) named by the key.</summary>
        void Register<T>(IEntityBehavior<T> behavior, string key) where T : DbRecord;

        /// <summary>The same, for a behaviour built from a module configuration (also delete behaviours and other kinds).</summary>
        void Register(object behavior, string key);

        /// <summary>Runs the behaviour for records of every type.</summary>
        void RegisterGlobal(IEntityBehavior behavior);

        /// <summary>The global behaviours, then those of the key, in registration order.</summary>
        IEnumerable<IEntityBehavior> GetBehaviors(string key);

        /// <summary>Every behaviour object registered under the key (any kind), in registration order.</summary>
        IEnumerable<object> GetRegistered(string key);
    }
}
