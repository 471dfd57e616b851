// Stand-in for the application platform: an entity behaviour as the data layer calls it.
using System;

namespace Valnonex.Persistence.Contracts
{
    public interface IEntityBehavior
    {
        /// <summary>The record class the behaviour handles.</summary>
        Type RecordType { get; }

        /// <summary>Runs the behaviour's handler for the event (the record is of <see cref="RecordType"/>).</summary>
        void Invoke(EntityBehaviorEvent behaviorEvent, DbRecord record, BehaviorActionContext context);

        void OnGetting(Guid id, DataDescriptor descriptor);

        void AfterGetting(MinimalEntity minimalEntity, BehaviorActionContext context);
    }

    public interface IEntityBehavior<in T> : IEntityBehavior where T : DbRecord
    {
    }
}
