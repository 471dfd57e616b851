// Stand-in for the application platform: base class of the entity behaviours of a record type.
using System;

namespace Valnonex.Persistence.Contracts
{
    /// <summary>
    /// Handlers the record repository calls around a save or removal: OnCreating (new record made),
    /// OnSaving + OnAdding / OnModifing before the write, OnAdded / OnModified + OnSaved after it,
    /// OnRemoving / OnRemoved around a removal, OnGetting before a read, AfterGetting after a minimal
    /// entity was read. All do nothing here.
    /// </summary>
    public class GenericEntityBehavior<T> : IEntityBehavior<T> where T : DbRecord
    {
        public Type RecordType => typeof(T);

        public virtual void OnCreating(T dbRecord, BehaviorActionContext context) { }
        public virtual void OnSaving(T dbRecord, BehaviorActionContext context) { }
        public virtual void OnAdding(T dbRecord, BehaviorActionContext context) { }
        public virtual void OnAdded(T dbRecord, BehaviorActionContext context) { }
        public virtual void OnModifing(T dbRecord, BehaviorActionContext context) { }
        public virtual void OnModified(T dbRecord, BehaviorActionContext context) { }
        public virtual void OnSaved(T dbRecord, BehaviorActionContext context) { }
        public virtual void OnRemoving(T dbRecord, BehaviorActionContext context) { }
        public virtual void OnRemoved(T dbRecord, BehaviorActionContext context) { }
        public virtual void OnGetting(Guid id, DataDescriptor descriptor) { }
        /// <summary>After an object was read for a dialog (the entity holds its class tables).</summary>
        public virtual void AfterGetting(MinimalEntity minimalEntity, BehaviorActionContext context) { }
        /// <summary>Whether a step-based save turns the record into another record (type) before it is written.</summary>
        public virtual bool ReadyToTransform(T dbRecord, BehaviorActionContext context) => false;
        /// <summary>The record the save continues with (the record itself unless the behaviour turns it into another).</summary>
        public virtual DbRecord Transform(T dbRecord, BehaviorActionContext context) => dbRecord;
        /// <summary>Adds the conversions of the record's JSON form between storage and dialog.</summary>
        public virtual void InitTransformations(System.Collections.Generic.IList<Valnonex.DataLayer.Persistence.Json.Transformation.IRecordTransformation> transformations) { }

        void IEntityBehavior.Invoke(EntityBehaviorEvent behaviorEvent, DbRecord record, BehaviorActionContext context)
        {
            var typed = (T)record;
            switch (behaviorEvent)
            {
                case EntityBehaviorEvent.Creating: OnCreating(typed, context); break;
                case EntityBehaviorEvent.Saving: OnSaving(typed, context); break;
                case EntityBehaviorEvent.Adding: OnAdding(typed, context); break;
                case EntityBehaviorEvent.Added: OnAdded(typed, context); break;
                case EntityBehaviorEvent.Modifing: OnModifing(typed, context); break;
                case EntityBehaviorEvent.Modified: OnModified(typed, context); break;
                case EntityBehaviorEvent.Saved: OnSaved(typed, context); break;
                case EntityBehaviorEvent.Removing: OnRemoving(typed, context); break;
                case EntityBehaviorEvent.Removed: OnRemoved(typed, context); break;
            }
        }
    }
}
