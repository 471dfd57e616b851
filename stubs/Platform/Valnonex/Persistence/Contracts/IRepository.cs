// Stand-in for the application platform: a repository of entities of one kind.
using System;

namespace Valnonex.Persistence.Contracts
{
    public interface IRepository<T>
    {
        void Add(ref T item);
        void Add(ref T item, BehaviorActionContext context);
        void Modify(ref T item);
        void Modify(ref T item, BehaviorActionContext context);
        void Remove(T item);
        void Remove(T item, BehaviorActionContext context);
        T Get(Guid id);
        T GetNew();
        T GetNew(BehaviorActionContext context);
        bool Has(Guid id);
    }
}
