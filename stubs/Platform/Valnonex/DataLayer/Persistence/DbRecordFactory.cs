// Stand-in for the application platform: the record factory; a repository built for a record type binds the type
// to its object type name.
using System;
using System.Collections.Concurrent;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DataLayer.Persistence
{
    public class DbRecordFactory : IDbRecordFactory
    {
        private static readonly ConcurrentDictionary<Type, string> TypeNames = new ConcurrentDictionary<Type, string>();
        private readonly IEntityBehaviorProvider _behaviors;

        public DbRecordFactory(IEntityBehaviorProvider behaviors)
        {
            _behaviors = behaviors;
        }

        public static void Bind(Type recordType, string typeName) => TypeNames[recordType] = typeName;

        public T CreateRecord<T>(Action<T> init) where T : DbRecord
        {
            if (!TypeNames.TryGetValue(typeof(T), out string typeName))
                throw new InvalidOperationException("No object type is bound to the record type " + typeof(T).FullName);
            T record = new SpsRepository<T>(typeName, typeof(T), _behaviors).GetNewRecord();
            init?.Invoke(record);
            return record;
        }
    }
}
