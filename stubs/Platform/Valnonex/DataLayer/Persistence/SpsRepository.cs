// Stand-in for the application platform: the generic repository of an object type of the data engine.
using System;
using talnerex.SPS.DataLayer;
using talnerex.SPS.DataLayer.Schema.Internal;
using Valnonex.Persistence.Contracts;

namespace Valnonex.DataLayer.Persistence
{
    public class SpsRepository<T> : BaseGenericRepository<T> where T : DbRecord
    {
        public SpsRepository(string typeName, Type recordType, IEntityBehaviorProvider behaviors)
            : base(typeName, recordType, behaviors)
        {
        }

        /// <summary>The repository of the type, its records made by the record factory (bound to the type here).</summary>
        public SpsRepository(IDbProvider dbProvider, IDbRecordFactory recordFactory, IEntityBehaviorProvider behaviors, string typeName, ISchemaService schemaService)
            : this(typeName, typeof(T), behaviors)
        {
            RecordFactory = recordFactory;
            DbRecordFactory.Bind(typeof(T), typeName);
        }

        public IDbRecordFactory RecordFactory { get; }

        /// <summary>Stores a new record (runs its behaviours); the record stays the one passed.</summary>
        public void Add(ref T record) => Add(record);

        /// <summary>True when the repository's type has the class (fragment).</summary>
        public bool HasFragment(string className) =>
            className != null && SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(TypeName, out ObjectType type)
            && type.RelatedClasses.Exists(c => string.Equals(c.Name, className, StringComparison.OrdinalIgnoreCase));
    }
}
