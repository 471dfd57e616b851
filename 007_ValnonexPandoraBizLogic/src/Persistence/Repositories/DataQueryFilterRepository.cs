/*
 * Stores data query filters across four places: a type row, a class row whose fragment ID equals
 * its object ID, a condition row in PDRDataQueryClassFilter, and an audience held by the audience
 * repository. Read is the single loading path. It fetches class rows for an optional where clause,
 * then all their conditions in one query and their audiences in one call, and merges both onto
 * each filter. GetFilter and GetFilters build that where clause, and GetFilters then narrows by
 * audience in memory. AddFilter inserts the type row first and RemoveFilter deletes it last.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Valnonex.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Contracts.Internationalization;
using Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Pandora.Persistence.Contracts.DataContracts;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence
{
    /// <summary>
    /// Filters in class PDRDataQueryFilterClassBase (the filter ID is the fragment ID and the object ID) with their
    /// condition in PDRDataQueryClassFilter; audiences through the audience repository.
    /// </summary>
    public class DataQueryFilterRepository : RepositoryBase, IDataQueryFilterRepository
    {
        /// <summary>
        /// The object ID is aliased ObjectId, the name Read's row mapper reads.
        /// </summary>
        private const string Columns = "ID, [Expression-ObjectID] AS ObjectId, Title, TitleNeutral, Description, ConsiderParentFilters, DataQuery, Parent, Position, QuickFilter, " +
                                       "ShowInNavigation, Hidden, DatasetView, Owner, System, NavigationItem";

        private readonly IAudienceRepository _audienceRepository;
        private readonly IDataLocalizationRepository _localizationRepository;

        public DataQueryFilterRepository(IDbProvider dbProvider, IAudienceRepository audienceRepository, IDataLocalizationRepository localizationRepository) : base(dbProvider)
        {
            _audienceRepository = audienceRepository;
            _localizationRepository = localizationRepository;
        }

        /// <summary>
        /// Returns null when no filter has this ID.
        /// </summary>
        public DataQueryFilterData GetFilter(Guid filterId) => Read($"ID = '{filterId:D}'").FirstOrDefault();

        /// <summary>
        /// Each set request field adds one condition joined with AND; with none, Read gets null and
        /// loads every filter. Example: OwnerId set and System false give "Owner = '&lt;guid&gt;'
        /// AND System = 0".
        /// </summary>
        public DataQueryFilterData[] GetFilters(DataQueryFilterRequest request)
        {
            var conditions = new List<string>();
            if (request.OwnerId.HasValue) conditions.Add($"Owner = '{request.OwnerId.Value:D}'");
            if (request.System.HasValue) conditions.Add("System = " + (request.System.Value ? 1 : 0));
            // UsedInNavigation null adds nothing; true or false tests whether NavigationItem is
            // present.
            if (request.UsedInNavigation == true) conditions.Add("NavigationItem IS NOT NULL");
            if (request.UsedInNavigation == false) conditions.Add("NavigationItem IS NULL");
            // Guid.Empty means no restriction on the related query or view.
            if (request.RelatedDataQuery != Guid.Empty) conditions.Add($"DataQuery = '{request.RelatedDataQuery:D}'");
            if (request.RelatedDatasetView != Guid.Empty) conditions.Add($"DatasetView = '{request.RelatedDatasetView:D}'");
            if (request.RelatedNavigationItems != null) conditions.Add(AsqlHelper.BuildInCondition("NavigationItem", request.RelatedNavigationItems));
            if (request.Ids != null) conditions.Add(AsqlHelper.BuildInCondition("ID", request.Ids));
            var filters = Read(conditions.Count == 0 ? null : string.Join(" AND ", conditions));
            // Audience conditions are applied after loading because the audience is not a column
            // of the class table. Both may apply: ConfiguredAudience keeps filters whose
            // Configured flag equals it, then SystemOrConfiguredAudience keeps system or
            // configured ones.
            if (request.ConfiguredAudience.HasValue)
                filters = filters.Where(f => f.Audience.Configured == request.ConfiguredAudience.Value).ToArray();
            if (request.SystemOrConfiguredAudience)
                filters = filters.Where(f => f.System || f.Audience.Configured).ToArray();
            return filters;
        }

        public Guid AddFilter(DataQueryFilterFull filter, bool unrestricted)
        {
            // The given ID is kept, or a new one made when empty; the same value serves as
            // fragment ID and object ID.
            var id = filter.Id == Guid.Empty ? Guid.NewGuid() : filter.Id;
            var objectId = id;
            // The type row goes first, then the class row, then the condition row, which gets its
            // own new ID.
            Sql("INSERT INTO PDRDataQueryFilterType (ID) VALUES (@obj)", ("@obj", objectId));
            Sql("INSERT INTO PDRDataQueryFilterClassBase (ID, [Expression-ObjectID], Title, TitleNeutral, Description, ConsiderParentFilters, DataQuery, Parent, Position, QuickFilter, " +
                "ShowInNavigation, Hidden, DatasetView, Owner, System, NavigationItem) VALUES (@id, @obj, @title, @neutral, @description, @parents, @dq, @parent, @position, @quick, " +
                "@nav, @hidden, @view, @owner, @system, @navItem)",
                ("@id", id), ("@obj", objectId), ("@title", filter.Title), ("@neutral", filter.TitleNeutral), ("@description", filter.Description),
                ("@parents", filter.ConsiderParentFilters), ("@dq", filter.DataQuery), ("@parent", filter.Parent), ("@position", filter.Position), ("@quick", filter.QuickFilter),
                ("@nav", filter.ShowInNavigation), ("@hidden", filter.Hidden), ("@view", filter.DatasetView), ("@owner", filter.Owner), ("@system", filter.System),
                ("@navItem", filter.NavigationItem));
            Sql("INSERT INTO PDRDataQueryClassFilter (ID, [Expression-ObjectID], QueryFilter) VALUES (@id, @obj, @condition)",
                ("@id", Guid.NewGuid()), ("@obj", objectId), ("@condition", filter.QueryFilter));
            // When unrestricted, an open, configured audience is written. Otherwise no audience is
            // written, and Read later reports a default AudienceInfo.
            if (unrestricted)
                _audienceRepository.UpdateAudience(new UpdateAudienceInfo { ObjectIds = new[] { objectId }, Audience = new AudienceInfo { Unrestricted = true, Configured = true } });
            return id;
        }

        public void UpdateFilter(DataQueryFilterUpdate filter)
        {
            // Owner, System and NavigationItem are not in the SET list, so an update keeps them;
            // the row is matched by fragment ID.
            Sql("UPDATE PDRDataQueryFilterClassBase SET Title = @title, TitleNeutral = @neutral, Description = @description, ConsiderParentFilters = @parents, DataQuery = @dq, " +
                "Parent = @parent, Position = @position, QuickFilter = @quick, ShowInNavigation = @nav, Hidden = @hidden, DatasetView = @view WHERE ID = @id",
                ("@title", filter.Title), ("@neutral", filter.TitleNeutral), ("@description", filter.Description), ("@parents", filter.ConsiderParentFilters),
                ("@dq", filter.DataQuery), ("@parent", filter.Parent), ("@position", filter.Position), ("@quick", filter.QuickFilter), ("@nav", filter.ShowInNavigation),
                ("@hidden", filter.Hidden), ("@view", filter.DatasetView), ("@id", filter.Id));
            // The condition row is keyed by object ID, so it is found through the class row with
            // this filter ID.
            Sql("UPDATE PDRDataQueryClassFilter SET QueryFilter = @condition WHERE [Expression-ObjectID] IN (SELECT [Expression-ObjectID] FROM PDRDataQueryFilterClassBase WHERE ID = @id)",
                ("@condition", filter.QueryFilter), ("@id", filter.Id));
        }

        public void RemoveFilter(Guid filterId)
        {
            // Finds the object ID through GetFilter, a full Read with condition and audience, and
            // does nothing for an unknown ID.
            var objectId = GetFilter(filterId)?.ObjectId ?? Guid.Empty;
            if (objectId == Guid.Empty) return;
            // Deletes the condition row, then the class row, then the audience row, and the type
            // row last.
            Sql("DELETE FROM PDRDataQueryClassFilter WHERE [Expression-ObjectID] = @obj", ("@obj", objectId));
            Sql("DELETE FROM PDRDataQueryFilterClassBase WHERE [Expression-ObjectID] = @obj", ("@obj", objectId));
            Sql("DELETE FROM PDRAudienceClass WHERE [Expression-ObjectID] = @obj", ("@obj", objectId));
            Sql("DELETE FROM PDRDataQueryFilterType WHERE ID = @obj", ("@obj", objectId));
        }

        /// <summary>
        /// Loads title and description translations of every filter keyed by fragment ID
        /// (useObjectId stays null), then keeps those in filterIds; null keeps all.
        /// </summary>
        public Dictionary<Guid, LocalizationDataAttribute[]> GetSchemaLocalization(Guid[] filterIds) =>
            _localizationRepository.GetLocalization("PDRDataQueryFilterClassBase", new[] { "Title", "Description" })
                .Where(l => filterIds == null || filterIds.Contains(l.Key))
                .ToDictionary(l => l.Key, l => l.Value);

        /// <summary>
        /// Writes a configured audience naming only the owner.
        /// </summary>
        public void SetSelfAudience(Guid filterObjectId, Guid owner) =>
            _audienceRepository.UpdateAudience(new UpdateAudienceInfo { ObjectIds = new[] { filterObjectId }, Audience = new AudienceInfo { Configured = true, Users = new[] { owner } } });

        private DataQueryFilterData[] Read(string where)
        {
            // Nullable GUID columns become null or Guid.Empty, and NULL numbers become 0. ID and
            // ObjectId are read with Field<Guid> as non-null values.
            var filters = DbProvider.GetUnsecureData("PDRDataQueryFilterClassBase", Columns, where, r => new DataQueryFilterData
            {
                Id = r.Field<Guid>("ID"),
                ObjectId = r.Field<Guid>("ObjectId"),
                Title = r["Title"] as string,
                TitleNeutral = r["TitleNeutral"] as string,
                Description = r["Description"] as string,
                ConsiderParentFilters = Flag(r, "ConsiderParentFilters"),
                DataQuery = r.IsNull("DataQuery") ? Guid.Empty : r.Field<Guid>("DataQuery"),
                Parent = r.IsNull("Parent") ? (Guid?)null : r.Field<Guid>("Parent"),
                Position = r.IsNull("Position") ? 0 : Convert.ToInt32(r["Position"]),
                QuickFilter = r.IsNull("QuickFilter") ? 0 : Convert.ToInt32(r["QuickFilter"]),
                ShowInNavigation = Flag(r, "ShowInNavigation"),
                Hidden = Flag(r, "Hidden"),
                DatasetView = r.IsNull("DatasetView") ? (Guid?)null : r.Field<Guid>("DatasetView"),
                Owner = r.IsNull("Owner") ? Guid.Empty : r.Field<Guid>("Owner"),
                System = Flag(r, "System"),
                NavigationItem = r.IsNull("NavigationItem") ? (Guid?)null : r.Field<Guid>("NavigationItem"),
            });
            // No condition query runs when no filters were found. Otherwise one IN query covers
            // all filters, and an object with several condition rows keeps only the first.
            var conditions = filters.Length == 0
                ? new Dictionary<Guid, string>()
                : DbProvider.GetUnsecureData("PDRDataQueryClassFilter", "[Expression-ObjectID] AS ObjectId, QueryFilter",
                        AsqlHelper.BuildInCondition("[Expression-ObjectID]", filters.Select(f => f.ObjectId)), r => (ObjectId: r.Field<Guid>("ObjectId"), Condition: r["QueryFilter"] as string))
                    .GroupBy(c => c.ObjectId).ToDictionary(g => g.Key, g => g.First().Condition);
            // Audiences for all filters are fetched in one call and matched by object ID below.
            var audiences = _audienceRepository.GetAudience(filters.Select(f => f.ObjectId).ToArray());
            foreach (var filter in filters)
            {
                // A filter without a condition row gets a null QueryFilter. One without an
                // audience gets a new AudienceInfo, so GetFilters can read f.Audience.Configured
                // without a null check.
                filter.QueryFilter = conditions.TryGetValue(filter.ObjectId, out var condition) ? condition : null;
                filter.Audience = audiences.TryGetValue(filter.ObjectId, out var audience) ? audience : new AudienceInfo();
            }
            return filters;
        }

        /// <summary>
        /// NULL reads as false; other values go through Convert.ToBoolean.
        /// </summary>
        private static bool Flag(DataRow r, string column) => !r.IsNull(column) && Convert.ToBoolean(r[column]);
    }
}
