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
        public IDynamicRepository GetRepository(string typeName, Guid objectId, string[] relatedTables)
        {
            var type = SPSDataEngineSchemaReader.ObjectTypes[TypeId(typeName)];
            var classes = new[] { type.BaseDataDefinition.Name }.Concat(relatedTables ?? new string[0]).Distinct(StringComparer.OrdinalIgnoreCase).ToArray();
            var spsObject = new SPSObject(type.ID, objectId, false);
            new ObjectRequest(spsObject, classes).Load();
            return new DynamicRepository(spsObject, Exists(type.Name, objectId));
        }

        public IDynamicRepository CreateRepository(string typeName, Guid objectId)
        {
            var spsObject = ObjectRequest.CreateObject(TypeId(typeName), objectId);
            foreach (var cls in spsObject.ConfigurationItem.RelatedClasses) spsObject.GetFragmentTable(cls.Name);
            return new DynamicRepository(spsObject, true);
        }

        public bool Delete(string typeName, Guid objectId)
        {
            var typeId = TypeId(typeName);
            if (!Exists(SPSDataEngineSchemaReader.ObjectTypes[typeId].Name, objectId)) return false;
            ObjectRequest.GetSPSObject(typeId, objectId).Delete();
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
            var p = new Dictionary<string, object> { { "@id", objectId } };
            var mainClass = SPSDataEngineSchemaReader.ObjectTypes[typeName].BaseDataDefinition.Name;
            return Convert.ToInt64(Stubs.Data.SqlDb.Scalar("SELECT COUNT(*) FROM [" + typeName + "] WHERE ID = @id", p)) > 0
                || Convert.ToInt64(Stubs.Data.SqlDb.Scalar("SELECT COUNT(*) FROM [" + mainClass + "] WHERE [Expression-ObjectID] = @id", p)) > 0;
        }

        private class DynamicRepository : IDynamicRepository
        {
            private readonly SPSObject _object;
            private readonly bool _exists;

            public DynamicRepository(SPSObject spsObject, bool exists)
            {
                _object = spsObject;
                _exists = exists;
            }

            public BehaviorActionContext Context { get; private set; }

            public bool IgnoreBehaviours { get; private set; }

            public Guid GetId() => _exists ? _object.ObjectID : Guid.Empty;

            public DataSet ToDataSet() => _object.ObjectDataSet;

            public void SetContext(BehaviorActionContext context, bool ignoreBehaviours)
            {
                Context = context;
                IgnoreBehaviours = ignoreBehaviours;
            }

            public void Update() => _object.Update();
        }
    }
}
