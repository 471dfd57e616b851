// Stand-in for the application platform: the record repository of one type, running the entity behaviours.
using System;
using System.Collections.Generic;
using System.Linq;
using talnerex.SPS.DataLayer;
using Valnonex.Persistence.Contracts;

namespace Stubs.Data
{
    /// <summary>
    /// Records of one type (objects of the type table <see cref="TypeName"/>). Behaviours run are the
    /// global ones and those registered under the type name or under the name of one of its classes;
    /// a behaviour for another record class gets the record re-made as that class (same object).
    /// A save runs in one transaction with the behaviours' own writes.
    /// </summary>
    public class RecordRepository<T> : IRecordRepository<T> where T : DbRecord
    {
        private readonly IEntityBehaviorProvider _behaviors;
        private readonly Type _recordType;

        public RecordRepository(string typeName, Type recordType, IEntityBehaviorProvider behaviors)
        {
            TypeName = typeName;
            _recordType = typeof(T).IsAssignableFrom(recordType) ? recordType : typeof(T);
            _behaviors = behaviors;
        }

        public string TypeName { get; }

        private Guid TypeId
        {
            get
            {
                Guid id = SPSDataEngineSchemaReader.TypeGetIDFromName(TypeName);
                if (id == Guid.Empty) throw new InvalidOperationException("Unknown object type " + TypeName + " (no SchemaObjectType row)");
                return id;
            }
        }

        private List<IEntityBehavior> Behaviors()
        {
            var keys = new List<string> { TypeName };
            if (SPSDataEngineSchemaReader.ObjectTypes.TryGetValue(TypeName, out var type)) keys.AddRange(type.RelatedClasses.Select(c => c.Name));
            var list = new List<IEntityBehavior>();
            foreach (string key in keys)
                foreach (IEntityBehavior b in _behaviors.GetBehaviors(key))
                    if (!list.Contains(b)) list.Add(b);
            return list;
        }

        private T Make(SPSObject source) => (T)MakeAs(_recordType, new Valnonex.DataLayer.Persistence.SpsDataRelationBaseAdapter<SPSObject>(source));

        private static DbRecord MakeAs(Type recordType, RecordAdapter adapter)
        {
            var record = (DbRecord)Activator.CreateInstance(recordType, true);
            record.Adapter = adapter;
            return record;
        }

        /// <summary>A plain adapter over an object (as a caller may make one) becomes the adapter the repositories hand out.</summary>
        private static RecordAdapter PlatformAdapter(RecordAdapter adapter)
            => adapter.GetType() == typeof(RecordAdapter) ? new Valnonex.DataLayer.Persistence.SpsDataRelationBaseAdapter<SPSObject>(adapter.Source) : adapter;

        private void Run(EntityBehaviorEvent behaviorEvent, T record, BehaviorActionContext context)
        {
            foreach (IEntityBehavior b in Behaviors())
            {
                DbRecord arg = b.RecordType.IsInstanceOfType(record) ? record : MakeAs(b.RecordType, PlatformAdapter(record.Adapter));
                b.Invoke(behaviorEvent, arg, context);
                if (!ReferenceEquals(arg, record) && !string.IsNullOrEmpty(arg.ValidationError))
                    record.ValidationError = (record.ValidationError ?? string.Empty) + arg.ValidationError;
            }
        }

        public T Get(Guid id)
        {
            // a plain read describes the whole object (the type), as the platform's read does
            foreach (IEntityBehavior b in Behaviors()) b.OnGetting(id, new DataDescriptor(TypeName));
            SPSObject source = ObjectRequest.GetSPSObject(TypeId, id);
            // no row holds the object: the request gives an empty object without an ID, which is no record
            return source == null || (source.ObjectID == Guid.Empty && source.IsEmpty) ? null : Make(source);
        }

        void IRepository<T>.Add(ref T item) => Add(item);
        void IRepository<T>.Add(ref T item, BehaviorActionContext context) => Add(item, context);
        void IRepository<T>.Modify(ref T item) => Modify(item);
        T IRepository<T>.GetNew() => GetNewRecord();
        T IRepository<T>.GetNew(BehaviorActionContext context) => GetNewRecord();
        bool IRepository<T>.Has(Guid id) => DataExists(id);

        public bool DataExists(Guid id) => ObjectRequest.GetSPSObject(TypeId, id) != null;

        public T GetNewRecord() => GetNewRecord(Guid.NewGuid());

        public T GetNewRecord(Guid id)
        {
            T record = Make(ObjectRequest.CreateObject(TypeId, id));
            Run(EntityBehaviorEvent.Creating, record, new BehaviorActionContext { Action = BehaviorAction.Add, Id = id });
            return record;
        }

        public bool LoadCultures { get; set; }

        public MinimalEntity GetNewMinimalEntity(DataDescriptor descriptor, BehaviorActionContext context) => ToMinimalEntity(GetNewRecord(), descriptor);

        public MinimalEntity Get(Guid id, DataDescriptor descriptor, BehaviorActionContext context)
        {
            foreach (IEntityBehavior b in Behaviors()) b.OnGetting(id, descriptor);
            SPSObject source = ObjectRequest.GetSPSObject(TypeId, id);
            return source == null ? null : ToMinimalEntity(Make(source), descriptor);
        }

        private static MinimalEntity ToMinimalEntity(T record, DataDescriptor descriptor)
        {
            var data = record.Adapter.ToDataSet().Copy();
            var classes = descriptor?.Children?.Select(c => c.Name).ToList();
            if (classes != null)
                foreach (var table in data.Tables.Cast<System.Data.DataTable>().Where(t => !classes.Contains(t.TableName, StringComparer.OrdinalIgnoreCase)).ToList())
                    data.Tables.Remove(table);
            return new MinimalEntity(record, descriptor) { Data = data };
        }

        public bool DataExists(string className, Guid id, string condition, bool unsecure) =>
            Convert.ToInt64(SqlDb.Scalar(Asql.Count(className, $"[Expression-ObjectID] = '{id:D}' AND ({condition})"), new Dictionary<string, object>())) > 0;

        public void Add(T record) => Save(record, BehaviorAction.Add, null);

        /// <summary>Adds with the caller's context (e.g. a dialog's), handed to the behaviours.</summary>
        public void Add(T record, BehaviorActionContext context) => Save(record, BehaviorAction.Add, null, context);

        /// <summary>Saves the changes with the caller's context; its OldValue is kept when set.</summary>
        public void Modify(ref T record, BehaviorActionContext context)
        {
            SPSObject stored = ObjectRequest.GetSPSObject(TypeId, record.Id);
            Save(record, BehaviorAction.Update, stored == null ? null : Make(stored), context);
        }

        public void Modify(T record)
        {
            SPSObject stored = ObjectRequest.GetSPSObject(TypeId, record.Id);
            Save(record, BehaviorAction.Update, stored == null ? null : Make(stored));
        }

        private void Save(T record, BehaviorAction action, T oldValue, BehaviorActionContext callerContext = null)
        {
            var context = callerContext ?? new BehaviorActionContext();
            context.Action = action;
            context.Id = record.Id;
            context.OldValue = context.OldValue ?? oldValue;
            SqlDb.BeginTransaction();
            bool ok = false;
            try
            {
                Run(EntityBehaviorEvent.Saving, record, context);
                Run(action == BehaviorAction.Add ? EntityBehaviorEvent.Adding : EntityBehaviorEvent.Modifing, record, context);
                if (!string.IsNullOrEmpty(record.ValidationError))
                    throw new InvalidOperationException(record.ValidationError);
                record.Adapter.Update();
                Run(action == BehaviorAction.Add ? EntityBehaviorEvent.Added : EntityBehaviorEvent.Modified, record, context);
                Run(EntityBehaviorEvent.Saved, record, context);
                ok = true;
            }
            finally
            {
                SqlDb.EndTransaction(ok);
            }
        }

        public void Remove(Guid id)
        {
            T record = Get(id) ?? throw new KeyNotFoundException(TypeName + " " + id + " does not exist");
            Remove(record);
        }

        public void Remove(T record) => Remove(record, null);

        /// <summary>Removes with the caller's context (e.g. the delete request in its Data).</summary>
        public void Remove(T record, BehaviorActionContext callerContext)
        {
            var context = callerContext ?? new BehaviorActionContext();
            context.Action = BehaviorAction.Remove;
            context.Id = record.Id;
            context.OldValue = record;
            SqlDb.BeginTransaction();
            bool ok = false;
            try
            {
                Run(EntityBehaviorEvent.Removing, record, context);
                record.Adapter.Delete();
                Run(EntityBehaviorEvent.Removed, record, context);
                ok = true;
            }
            finally
            {
                SqlDb.EndTransaction(ok);
            }
        }
    }
}
