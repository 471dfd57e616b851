// Stand-in for the application platform: reads and writes the records of one type.
using System;

namespace Valnonex.Persistence.Contracts
{
    public interface IRecordRepository<T> : IRepository<T> where T : DbRecord
    {
        string TypeName { get; }
        /// <summary>The stored record, or null when there is none.</summary>
        new T Get(Guid id);
        /// <summary>A new, not yet stored record (OnCreating runs).</summary>
        T GetNewRecord();
        T GetNewRecord(Guid id);
        bool DataExists(Guid id);
        /// <summary>Stores a new record, running the behaviours; fails when a behaviour set ValidationError.</summary>
        void Add(T record);
        /// <summary>Stores a changed record, running the behaviours (context.OldValue: the stored state).</summary>
        void Modify(T record);
        void Add(T record, BehaviorActionContext context);
        new void Modify(ref T record, BehaviorActionContext context);
        new void Remove(T record, BehaviorActionContext context);
        void Remove(Guid id);
        new void Remove(T record);
        /// <summary>Read the values of every culture too (the stand-in keeps one value per attribute).</summary>
        bool LoadCultures { get; set; }
        /// <summary>A new, not yet stored record (OnCreating runs) in its transfer form, its tables limited to the descriptor's classes.</summary>
        MinimalEntity GetNewMinimalEntity(DataDescriptor descriptor, BehaviorActionContext context);
        /// <summary>The stored record in its transfer form, its tables limited to the descriptor's classes; null when there is none.</summary>
        MinimalEntity Get(Guid id, DataDescriptor descriptor, BehaviorActionContext context);
        /// <summary>Whether the object has a row of the class where the ASQL condition holds.</summary>
        bool DataExists(string className, Guid id, string condition, bool unsecure);
    }
}
