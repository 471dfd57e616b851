namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    using System;
    using System.Data;
    using System.Linq;

    using Valnonex.Persistence.Contracts;
    using Valnonex.ServiceRepository.Contracts.DataContracts;

    /// <summary>
    /// Adding, modifying and listing component records; the other half of the repository.
    /// </summary>
    public abstract partial class ComponentRepository<T>
    {
        /// <summary>
        /// Adds the item: a record without an adapter is bound to a new object under its own id (or
        /// a new one), then OnAdd and OnSave run and the record is written.
        /// </summary>
        public void Add(ref T item, BehaviorActionContext context)
        {
            item.SetAdapter(new CreateSpsObjectAdapter(this.TypeId, item.IsTransient() ? Guid.NewGuid() : item.Id));
            this.OnAdd(item);
            this.OnSave(item);
            item.Update();
        }

        /// <summary>
        /// Modifies the item: OnModify and OnSave run, then the changed values are written.
        /// </summary>
        public void Modify(ref T item, BehaviorActionContext context)
        {
            this.OnModify(item);
            this.OnSave(item);
            item.Update();
        }

        /// <summary>
        /// Gets a new record bound to a new object of the repository's type, not yet written.
        /// </summary>
        public T GetNew(BehaviorActionContext context)
        {
            T component = this.CreateComponent();
            component.SetAdapter(new CreateSpsObjectAdapter(this.TypeId, Guid.NewGuid()));
            return component;
        }

        /// <summary>
        /// Gets a new record bound to a new object of the repository's type, not yet written.
        /// </summary>
        public T GetNew()
        {
            return this.GetNew(new BehaviorActionContext());
        }

        /// <summary>
        /// Gets the records that match the search criteria; OnGet runs for each with the id rows.
        /// </summary>
        public T[] GetMany(ComponentSearchCreteria searchCreteria)
        {
            DataTable data = this.DbProvider.GetData(PLSLComponentClassBase, "[Expression-ObjectId] as Id", this.GetRequestWhereExpression(searchCreteria));
            return data.Rows.Cast<DataRow>()
                .Select(row => this.Get((Guid)row["Id"]))
                .Where(component => component != null)
                .Select(component =>
                {
                    this.OnGet(data, component);
                    return component;
                })
                .ToArray();
        }
    }
}
