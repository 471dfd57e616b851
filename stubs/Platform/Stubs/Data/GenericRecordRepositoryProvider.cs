// Stand-in for the application platform: record repositories by type name.
using System;
using System.Collections.Generic;
using Valnonex.Persistence.Contracts;

namespace Stubs.Data
{
    public class GenericRecordRepositoryProvider : IGenericRecordRepositoryProvider
    {
        private readonly IEntityBehaviorProvider _behaviors;
        private readonly Dictionary<string, Type> _recordTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public GenericRecordRepositoryProvider(IEntityBehaviorProvider behaviors)
        {
            _behaviors = behaviors;
        }

        public void RegisterRecordType<T>(string key) where T : DbRecord
        {
            lock (_recordTypes) _recordTypes[key] = typeof(T);
        }

        public IRecordRepository<T> GetRepository<T>(string key) where T : DbRecord
        {
            Type recordType;
            lock (_recordTypes) if (!_recordTypes.TryGetValue(key, out recordType)) recordType = typeof(T);
            return new Valnonex.DataLayer.Persistence.SpsRepository<T>(key, recordType, _behaviors);
        }

        public IRecordRepository<DbRecord> GetRepository(string key) => GetRepository<DbRecord>(key);

        public DbFragment GetNewFragment(string className)
        {
            if (!talnerex.SPS.DataLayer.SPSDataEngineSchemaReader.ClassExists(className))
                throw new ArgumentException("Unknown class " + className, nameof(className));
            var table = new System.Data.DataTable(className);
            foreach (string column in SqlDb.Columns(className))
                table.Columns.Add(column, column == "ID" || column == "Expression-ObjectID" ? typeof(Guid) : typeof(object));
            var row = table.NewRow();
            row["ID"] = Guid.NewGuid();
            table.Rows.Add(row);
            return new DbFragment(className) { Adapter = new FragmentAdapter(null, className, row) };
        }
    }
}
