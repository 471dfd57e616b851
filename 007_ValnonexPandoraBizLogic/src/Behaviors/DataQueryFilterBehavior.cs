/*
 * Guards data query filter records: on add and modify, CheckFilters runs before the base handler,
 * and quick filters get an unrestricted audience on modify. After an add or modify, caches of
 * widgets tied to the filter's dataset view are cleared, and a modify also clears the shared
 * filter cache. After an add, if the owner belongs to a fixed role, the owner is written back to
 * the base row and the audience is set to the owner alone.
 */
namespace Valnonex.Pandora.BizLogic.Behaviors
{
    using System;
    using System.Data;

    using Hosting.Contracts;
    using Contracts;
    using Contracts.Common.Security;
    using Contracts.DataQuery.Filter;
    using Valnonex.Persistence.Contracts;
    using Persistence.Contracts;
    using Persistence.Contracts.Entities;

    public partial class DataQueryFilterBehavior : CommonSolutionBuilderBehavior<DataQueryFilterRecord>
    {
        private readonly IDependencyResolver _resolver;
        public DataQueryFilterBehavior(IDependencyResolver dependencyResolver) : base(dependencyResolver)
        {
            _resolver = dependencyResolver;
        }

        /// <summary>
        /// Access is granted to admin users or to the filter's owner.
        /// </summary>
        protected override bool SecurityAccessed(IPandoraUserProfile user, DataQueryFilterRecord dbRecord) => user.IsAdmin || user.UserId == dbRecord.DataQueryFilterBase.Owner;

        public override void OnModifing(DataQueryFilterRecord dbRecord, BehaviorActionContext context)
        {
            CheckFilters(dbRecord);
            // Only on modify does a quick filter drop any configured audience and become
            // unrestricted.
            if (dbRecord.DataQueryFilterBase.UseAsQuickFilter)
            {
                dbRecord.Audience.Configured = false;
                dbRecord.Audience.Unrestricted = true;
            }
            base.OnModifing(dbRecord, context);
        }

        public override void OnAdding(DataQueryFilterRecord dbRecord, BehaviorActionContext context)
        {
            CheckFilters(dbRecord);
            base.OnAdding(dbRecord, context);
        }

        public override void OnModified(DataQueryFilterRecord dbRecord, BehaviorActionContext context)
        {
            ClearWidgetCache(dbRecord);
            var filterService = _resolver.Get<IDataQueryFilterService>();
            filterService.ClearFiltersCache();
            base.OnModified(dbRecord, context);
        }

        public override void OnAdded(DataQueryFilterRecord dbRecord, BehaviorActionContext context)
        {
            var provider = _resolver.Get<IDbProvider>();
            var owner = dbRecord.DataQueryFilterBase.Owner;
            // Queries the role with this fixed ID for a member matching the owner; any returned
            // row counts as membership.
            var existAdmin = provider.GetData<DataRow>("SPSSecurityClassRole", "ID", $"ID = 'A5D7B682-B211-4D94-A96D-8C57EEDAFDEA' and base.Members.ID = '{owner}'", r => r).Length > 0;
            if (existAdmin)
            {
                // The owner is written straight to the base table row, and the repository then
                // restricts the audience to that owner.
                provider.Update("PDRDataQueryFilterClassBase", "Owner", $"'{owner}' as Owner", $"ID = '{dbRecord.DataQueryFilterBase.Id}'");
                var repository = _resolver.Get<IDataQueryFilterRepository>();
                repository.SetSelfAudience(dbRecord.Id, owner);
            }
            ClearWidgetCache(dbRecord);
            base.OnAdded(dbRecord, context);
        }

        private void ClearWidgetCache(DataQueryFilterRecord dbRecord)
        {
            // An empty dataset view ID means there are no widgets to invalidate.
            if (dbRecord.DataQueryFilterBase.DatasetViewId == Guid.Empty)
            {
                return;
            }
            var dbProvider = _resolver.Get<IDbProvider>();
            var service = _resolver.Get<IContentWidgetCommonService>();
            // Collects the object IDs of content widget lists whose ID equals the dataset view,
            // then clears those widgets' caches.
            Guid[] ids = dbProvider.GetUnsecureData("PDRContentWidgetClassList", "[Expression-ObjectID] as ObjId",
                $"ID ='{dbRecord.DataQueryFilterBase.DatasetViewId}'", r => (Guid)r["ObjId"]);
            service.ClearWidgetsCache(ids);
        }
    }
}
