namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using Valnonex.Common;
    using Valnonex.Common.DomainModel;
    using Valnonex.Hosting.Contracts.DependencyResolver;
    using Valnonex.Persistence.Contracts;
    using Valnonex.ServiceRepository.BizLogic.Components.Repositories;
    using Valnonex.ServiceRepository.Contracts.Components;
    using IDbProvider = Valnonex.ServiceRepository.Contracts.Components.IDbProvider;
    using Valnonex.ServiceRepository.Contracts.DataContracts;

    /// <summary>
    /// Provides base persistence for component records.
    /// </summary>
    public abstract partial class ComponentRepository<T> : IComponentRepository<T> where T : ComponentRecord, new()
    {
        /// <summary>
        /// Gets or sets the user provider.
        /// </summary>
        /// <value>The user provider.</value>
        public IUserProvider UserProvider { get; set; }

        /// <summary>
        /// Gets or sets the db provider.
        /// </summary>
        /// <value>The db provider.</value>
        public IDbProvider DbProvider { get; set; }

        /// <summary>
        /// Gets or sets the adapter.
        /// </summary>
        /// <value>The adapter.</value>
        protected ITypeAdapter Adapter { get; set; }

        /// <summary>
        /// Gets fully qualified type name of PLSLComponentClassBase.
        /// </summary>
        public static readonly string PLSLComponentClassBase = "PLSLComponentClassBase";

        /// <summary>
        /// Gets fully qualified type name of SpsUserClassBase.
        /// </summary>
        public static readonly string SpsUserClassBase = "SpsUserClassBase";

        /// <summary>
        /// Gets PLSLComponentClassBaseId type identifier.
        /// </summary>
        public static readonly Guid PLSLComponentClassBaseId = new Guid("120731cd-3391-e111-489e-6cf049029115");

        /// <summary>
        /// Gets fully qualified type name of PLSLComponentCategoryClassBase.
        /// </summary>
        public static readonly string PLSLComponentCategoryClassBase = "PLSLComponentCategoryClassBase";

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentRepository&lt;T&gt;"/> class.
        /// </summary>
        protected ComponentRepository(IUserProvider userProvider, IDbProvider dbProvider, Guid typeId)
        {
            this.UserProvider = userProvider;
            this.DbProvider = dbProvider;
            this.TypeId = typeId;

            // The adapter comes from the factory once, at construction, and is shared by every
            // call made on this instance.
            this.Adapter = TypeAdapterFactory.CreateAdapter();
        }

        /// <summary>
        /// Updates the state.
        /// </summary>
        /// <param name="componentId">The component id.</param>
        /// <param name="state">The state.</param>
        public void UpdateState(Guid componentId, ComponentState state)
        {
            // This delegates to the bulk update with one id, so the same "skip rows already in
            // this state" rule applies.
            this.UpdateComponentsState(new[] { componentId }, state);
        }

        /// <summary>
        /// Updates the components state.
        /// </summary>
        /// <param name="componentIds">The component ids.</param>
        /// <param name="state">The state.</param>
        public void UpdateComponentsState(Guid[] componentIds, ComponentState state)
        {
            // A null or empty array returns at once, so no update with an empty IN list is ever
            // issued.
            if (componentIds == null || componentIds.Length == 0) return;
            // The State <> condition limits the update to rows whose state actually changes, so
            // rows already in the target state are not rewritten. The state is written as its
            // integer value in both the set expression and the filter.
            DbProvider.Update("SpsCommonClassBase", "State", string.Format("{0} as State", (int)state), string.Format("{0} AND State <> {1}", AsqlHelper.BuildInCondition("[Expression-ObjectId]", componentIds), (int)state));
        }

        /// <summary>
        /// Gets the type id.
        /// </summary>
        /// <value>The type id.</value>
        public Guid TypeId { get; }

        /// <summary>
        /// Add item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Add(ref T item)
        {
            // Overloads that take no context pass a new, empty BehaviorActionContext.
            this.Add(ref item, new BehaviorActionContext());
        }

        /// <summary>
        /// Gets a record by the specified identifier.
        /// </summary>
        /// <param name="id">Record identifier.</param>
        /// <param name="includeAllLocalization"></param>
        /// <returns></returns>
        public T Get(Guid id, bool includeAllLocalization)
        {
            T component = this.CreateComponent();
            // The component is created through the service locator before any data is bound to it,
            // so subclasses can override CreateComponent to supply a different record.
            component.SetAdapter(new SpsObjectAdapter(this.TypeId, id), true);
            // The adapter is bound to the id given here. An Id of Guid.Empty afterwards is treated
            // as "not found", and the caller gets null instead of an empty record.
            return component.Id == Guid.Empty ? default(T) : component;
        }

        /// <summary>
        /// Called on T item added.
        /// </summary>
        /// <param name="item"></param>
        protected virtual void OnAdd(T item)
        {
        }

        /// <summary>
        /// Remove the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="context">The context.</param>
        public void Remove(T item, BehaviorActionContext context)
        {
            // OnDeleting runs before the delete, so an override can still read the record or throw
            // to stop the removal.
            this.OnDeleting(item);
            this.DbProvider.Delete(this.TypeId, item.Id);
        }

        /// <summary>
        /// Remove the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Remove(T item)
        {
            this.Remove(item, new BehaviorActionContext());
        }

        /// <summary>
        /// Modifies the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Modify(ref T item)
        {
            this.Modify(ref item, new BehaviorActionContext());
        }

        /// <summary>
        /// Called on T item modified.
        /// </summary>
        /// <param name="item"></param>
        protected virtual void OnModify(T item)
        {
        }

        /// <summary>
        /// Called on T item save.
        /// </summary>
        /// <param name="item"></param>
        protected virtual void OnSave(T item)
        {
        }

        /// <summary>
        /// Gets a record by the specified identifier.
        /// </summary>
        /// <param name="id">Record identifier.</param>
        public T Get(Guid id)
        {
            return this.Get(id, false);
        }

        /// <summary>
        /// Determines whether the specified component id is exists.
        /// </summary>
        /// <param name="componentId">The component id.</param>
        /// <returns></returns>
        public bool Has(Guid componentId)
        {
            // This reads a constant "1" for the object and only checks for a non-null result, so
            // no component columns are loaded just to test existence.
            return this.DbProvider.GetValue(this.TypeId, componentId, "1", null) != null;
        }

        /// <summary>
        /// Gets the specified body.
        /// </summary>
        /// <typeparam name="TInfo">The type of the info.</typeparam>
        protected IEnumerable<TInfo> Get<TInfo>(IEnumerable<ColumnInfo> columns = null, string whereExpression = null) where TInfo : class, new()
        {
            var infos = this.DbProvider.GetData(PLSLComponentClassBase, GetColumnList(columns ?? this.GetComponentBaseColumns()), whereExpression);
            // The method is an iterator, so the query runs on the first enumeration and runs again
            // on each later enumeration. An empty result yields an empty sequence, never null.
            if (infos.Rows.Count <= 0)
            {
                yield break;
            }

            foreach (DataRow info in infos.Rows)
            {
                yield return info.ProjectedAs<TInfo>();
            }
        }

        /// <summary>
        /// Gets object.
        /// </summary>
        /// <typeparam name="TInfo">Returning type</typeparam>
        /// <param name="id">Id of the object.</param>
        /// <param name="whereExpression">Returning type</param>
        /// <param name="columns">List of columns with aliases.</param>
        /// <returns>Returning object.</returns>
        protected TInfo Get<TInfo>(Guid id, IEnumerable<ColumnInfo> columns = null, string whereExpression = null) where TInfo : class, new()
        {
            // If a caller passes a whereExpression, it replaces the id filter completely, and the
            // id argument is then ignored. When several rows match, only the first one is
            // projected.
            var infos = this.DbProvider.GetData(PLSLComponentClassBase, GetColumnList(columns ?? this.GetComponentBaseColumns()), whereExpression ?? this.GetRequestWhereExpression(id));

            if (infos.Rows.Count > 0)
            {
                return infos.Rows[0].ProjectedAs<TInfo>();
            }

            // Null means no row matched.
            return null;
        }

        /// <summary>
        /// Creates the component.
        /// </summary>
        /// <returns></returns>
        protected virtual T CreateComponent()
        {
            return ServiceLocator.Current.GetInstance<IObjectRecordFactory>().CreateRecord<T>();
        }

        /// <summary>
        /// Called on T get.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="component"></param>
        protected virtual void OnGet(DataTable data, T component)
        {
        }

        #region Protected Methods
        /// <summary>
        /// Gets the column list.
        /// </summary>
        /// <param name="columnInfos">The column infos.</param>
        /// <returns></returns>
        public static string GetColumnList(IEnumerable<ColumnInfo> columnInfos)
        {
            // Distinct drops ColumnInfo entries that compare equal, so a repeated column is not
            // selected twice. Each entry is written as "Name as Alias", and the entries are joined
            // with commas and no spaces. A null columnInfos throws.
            return string.Join(",", columnInfos.Distinct().Select(x => $"{x.Name} as {x.Alias}"));
        }

        /// <summary>
        /// Gets the user display expression.
        /// </summary>
        /// <value>The user display expression.</value>
        protected string UserDisplayExpression => this.UserProvider.UserDisplayExpression;

        /// <summary>
        /// Gets the component base columns.
        /// </summary>
        protected virtual List<ColumnInfo> GetComponentBaseColumns()
        {
            return this.GetComponentColumns();
        }

        /// <summary>
        /// Called on deleting.
        /// </summary>
        /// <param name="item">The item.</param>
        protected virtual void OnDeleting(T item)
        {
        }



        /// <summary>
        /// Gets the component columns.
        /// </summary>
        public List<ColumnInfo> GetComponentColumns()
        {
            return new List<ColumnInfo>
                       {
                           new ColumnInfo("[Expression-ObjectId]", "Id")
                           ,new ColumnInfo("Name"),                            
                           new ColumnInfo("Title")
                           ,new ColumnInfo("Icon") ,
                           new ColumnInfo("Description"),
                           new ColumnInfo("Type"),
                           new ColumnInfo("T(SPSCommonClassBase).State","State"),                           
                           new ColumnInfo("Category","CategoryId"),
                           new ColumnInfo("CreatedDate"),
                           new ColumnInfo("CreatedBy","CreatedUserId"),
                           new ColumnInfo(string.Format("CreatedBy[{0}]", UserDisplayExpression), "CreatedUser"),
                           new ColumnInfo("LockedDate","LockDate"),
                           new ColumnInfo("LockedBy","LockUserId"),
                           new ColumnInfo(string.Format("LockedBy[{0}]", UserDisplayExpression), "LockUser"),                            
                           new ColumnInfo("System"),                           
                           new ColumnInfo("Hidden")                           
                       };
        }

        /// <summary>
        /// Gets the component columns.
        /// </summary>
        public static List<ColumnInfo> GetComponentCategoryColumns()
        {
            return new List<ColumnInfo>
                       {
                           new ColumnInfo("Name","CategoryName"),
                           new ColumnInfo("Description","CategoryDescription"),                          
                           new ColumnInfo("Icon","CategoryIcon")
                       };
        }

        /// <summary>
        /// Gets the request where expression.
        /// </summary>
        /// <param name="id">The id.</param>
        protected virtual string GetRequestWhereExpression(Guid id)
        {
            // The Guid is formatted straight into the quoted literal, for example
            // [Expression-ObjectId]='120731cd-3391-e111-489e-6cf049029115'.
            return $"[Expression-ObjectId]='{id}'";
        }

        /// <summary>
        /// Gets the request where expression.
        /// </summary>
        /// <param name="searchCreteria">The search creteria.</param>
        public virtual string GetRequestWhereExpression(ComponentSearchCreteria searchCreteria)
        {
            var result = string.Empty;
            var expressions = new List<string>
                              {
                                  searchCreteria.IsNotHidden ? "Hidden = 0" : string.Empty
                              };

            // Each enum value is kept when all of its bits are set in searchCreteria.Type, so a
            // combined flag value selects several types. A value of zero passes this test for any
            // input, so if ComponentType defines a zero member it is always included and the Type
            // filter is never skipped.
            var supportedComponentTypes =
                Enum.GetValues(typeof(ComponentType))
                    .Cast<ComponentType>()
                    .Where(type => (searchCreteria.Type & type) == type)
                    .Cast<int>().ToList();
            if (supportedComponentTypes.Count > 0)
                expressions.Add(string.Format("Type in ({0})", string.Join(",", supportedComponentTypes)));

            if (!String.IsNullOrEmpty(searchCreteria.Name))
                expressions.Add(string.Format("Name = '{0}'", searchCreteria.Name.Replace("'", "''")));

            // Empty or whitespace entries, such as the placeholder left when IsNotHidden is false,
            // are dropped, and " AND " is only placed between kept terms. For example, hidden
            // filtering plus one type plus Name gives "Hidden = 0 AND Type in (2) AND Name = 'x'".
            // With no filters the result is an empty string.
            expressions.ForEach(x => result += (String.IsNullOrWhiteSpace(x) ? String.Empty :
                                               ((result.Length > 0 ? " AND " : string.Empty) + x)));
            return result;
        }
        #endregion Protected methods


    }
}
