/*
 * Loads, creates and deletes objects of a schema type by type name. It hands back a
 * DynamicRepository that exposes the object's DataSet and saves it. When a record repository
 * provider is given, saves and deletes go through the type's record repository, passing the
 * behaviour context. Otherwise the data-engine object updates or deletes itself. Unknown type
 * names throw ArgumentException before any data is read.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using talnerex.SPS.DataLayer;
using Valnonex.Pandora.Persistence.Contracts.Generic;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>Objects of any schema type as data-engine objects (one table per class).</summary>
    public class GenericObjectRepository : IGenericObjectRepository
    {
        private readonly IGenericRecordRepositoryProvider _records;

        /// <summary>With the record repositories, saves and deletes run the type's entity behaviours.</summary>
        public GenericObjectRepository(IGenericRecordRepositoryProvider records = null)
        {
            _records = records;
        }

        public IDynamicRepository GetRepository(string typeName, Guid objectId, string[] relatedTables)
        {
            var type = SPSDataEngineSchemaReader.ObjectTypes[TypeId(typeName)];
            // The type's base class is always loaded, plus each related table once, with
            // duplicates compared without regard to case.
            var classes = new[] { type.BaseDataDefinition.Name }.Concat(relatedTables ?? new string[0]).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            var spsObject = new SPSObject(type.ID, objectId, false);
            new ObjectRequest(spsObject, classes).Load();
            // Loaded objects are not new, and the Exists check decides whether GetId returns the
            // object id or Guid.Empty.
            return new DynamicRepository(spsObject, Exists(type.Name, objectId), false, type.Name, _records);
        }

        public IDynamicRepository CreateRepository(string typeName, Guid objectId)
        {
            var spsObject = ObjectRequest.CreateObject(TypeId(typeName), objectId);
            foreach (var cls in spsObject.ConfigurationItem.RelatedClasses) spsObject.GetFragmentTable(cls.Name);
            // A created object counts as existing and new, so GetId returns its id and Update adds
            // the record instead of modifying it.
            return new DynamicRepository(spsObject, true, true, spsObject.ConfigurationItem.Name, _records);
        }

        public bool Delete(string typeName, Guid objectId)
        {
            var typeId = TypeId(typeName);
            // Returns false without deleting when neither the type table nor the main class holds
            // the object.
            if (!Exists(SPSDataEngineSchemaReader.ObjectTypes[typeId].Name, objectId)) return false;
            if (_records != null) _records.GetRepository(SPSDataEngineSchemaReader.ObjectTypes[typeId].Name).Remove(objectId);
            else ObjectRequest.GetSPSObject(typeId, objectId).Delete();
            return true;
        }

        private static Guid TypeId(string typeName)
        {
            var id = SPSDataEngineSchemaReader.TypeGetIDFromName(typeName);
            return id != Guid.Empty ? id : throw new ArgumentException("A type with name: " + typeName + " does not exist!");
        }

        /// <summary>An object exists with its row in the type table or a fragment of its main class.</summary>
        private static bool Exists(string typeName, Guid objectId)
        {
            // The id is a parameter, while the type and class names go into the SQL in brackets; a
            // row in either table is enough.
            var p = new Dictionary<string, object> { { "@id", objectId } };
            var mainClass = SPSDataEngineSchemaReader.ObjectTypes[typeName].BaseDataDefinition.Name;
            return Convert.ToInt64(Stubs.Data.SqlDb.Scalar("SELECT COUNT(*) FROM [" + typeName + "] WHERE ID = @id", p)) > 0
                || Convert.ToInt64(Stubs.Data.SqlDb.Scalar("SELECT COUNT(*) FROM [" + mainClass + "] WHERE [Expression-ObjectID] = @id", p)) > 0;
        }

        /// <summary>
        /// Wraps one data-engine object and saves it either directly or through the type's record
        /// repository.
        /// </summary>
        private class DynamicRepository : IDynamicRepository
        {
            private readonly SPSObject _object;
            private readonly bool _exists;
            private readonly bool _isNew;
            private readonly string _typeName;
            private readonly IGenericRecordRepositoryProvider _records;

            public DynamicRepository(SPSObject spsObject, bool exists, bool isNew = false, string typeName = null, IGenericRecordRepositoryProvider records = null)
            {
                _object = spsObject;
                _exists = exists;
                _isNew = isNew;
                _typeName = typeName;
                _records = records;
            }

            public BehaviorActionContext Context { get; private set; }

            public bool IgnoreBehaviours { get; private set; }

            /// <summary>
            /// Guid.Empty for an object that did not exist when it was loaded, even though the
            /// data-engine object carries the id.
            /// </summary>
            public Guid GetId() => _exists ? _object.ObjectID : Guid.Empty;

            public DataSet ToDataSet() => _object.ObjectDataSet;

            /// <summary>
            /// Until this is called, Context is null, and Update passes null to the record
            /// repository.
            /// </summary>
            public void SetContext(BehaviorActionContext context, bool ignoreBehaviours)
            {
                Context = context;
                IgnoreBehaviours = ignoreBehaviours;
            }

            public void Update()
            {
                // Updates directly when there is no record repository or behaviours are ignored.
                // Otherwise the object is wrapped as a record, added when new and modified when
                // loaded.
                if (_records == null || IgnoreBehaviours)
                {
                    _object.Update();
                    return;
                }
                var record = new DbRecord { Adapter = new RecordAdapter(_object) };
                var repository = _records.GetRepository(_typeName);
                if (_isNew) repository.Add(record, Context);
                else repository.Modify(ref record, Context);
            }
        }
    }
}
