/*
 * Runs a global text search across schema types and returns flat SearchResult rows, using either
 * the database or an external search service. SearchGlobal keeps a SessionInfo per session GUID in
 * a cache, holding the search text, per-type filters built from data-query widgets that the
 * application's navigation exposes to search, a paging offset and a one-time quick-pick flag. For
 * the database route, GetData groups types by data query with MapTypesToDataQuery, searches the
 * groups in parallel (first by auto-numbers found in the text, then by plain text or full-text
 * stored procedures), then removes duplicates and sorts. For the external route, each page of hits
 * is turned into an ObjectId filter and resolved through the same GetData path. Type metadata, the
 * DwpTypes mapping and sessions are held in caches created in the constructor.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Valnonex.Common;
using Valnonex.Common.Collections;
using Valnonex.Common.Extensions;
using Valnonex.Contracts.Common.Security;
using Valnonex.DataLayer.Common;
using Valnonex.Integration.Aurora.General;
using Valnonex.Integration.Search.Contracts;
using Valnonex.Persistence.Contracts;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.ContentWidget;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.Search;
using Valnonex.ServiceRepository.Contracts.Settings;
using Newtonsoft.Json.Linq;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.Pandora.BizLogic
{
    public class SearchService : ISearchService
    {
        /// <summary>
        /// Compared against the application id in UseFts, so that the service desk's full-text
        /// setting applies to this application only.
        /// </summary>
        private static readonly Guid ServiceDeskAppId = new Guid("560aac3d-1e3c-e511-14a9-00248cfe5192");

        /// <summary>
        /// Types that may be searched through the full-text stored procedures; matching in
        /// IsFtsType ignores case. SVMKBArticleType goes to FindKb and the rest go to FindTicket.
        /// </summary>
        private static readonly string[] TypesWithFts = {
            "SVMKBArticleType",
            "SPSActivityTypeTicket",
            "SPSActivityTypeIncident",
            "SPSActivityTypeServiceRequest",
            "SPSActivityTypeGroupTicket",
            "SPSActivityTypeBase",
            "SVMChangeRequestType"
        };

        /// <summary>
        /// Applied in this order by HtmlToPlainText, with each match replaced by a space. Script
        /// and style blocks are removed together with their content before the generic tag pattern
        /// runs, so their inner text does not survive. Then line breaks, then tags, and finally
        /// runs of two or more whitespace characters collapse. For example,
        /// "&lt;p&gt;a&lt;/p&gt;\n&lt;p&gt;b&lt;/p&gt;" becomes " a b " and is trimmed to "a b".
        /// </summary>
        private static readonly Regex[] StripHtmlRegexes = new[]
        {
            new Regex("<script\\b[^<]*(?:(?!</script>)<[^<]*)*</script>", RegexOptions.Compiled),
            new Regex("<style\\b[^<]*(?:(?!</style>)<[^<]*)*</style>", RegexOptions.Compiled),
            new Regex(@"[\r\n]+", RegexOptions.Compiled),
            new Regex(@"<[^>]*>", RegexOptions.Compiled),
            new Regex(@"\s{2,}", RegexOptions.Compiled)
        };

        private readonly IExternalSearchService _searchService;
        private readonly IAuroraConfigService _auroraService;
        private readonly IContentWidgetCommonService _contentWidgetService;
        private readonly INavigationService _navigationService;
        private readonly IDataQueryService _dataQuery;
        private readonly ISchemaService _schemaService;
        private readonly IDbProvider _dbProvider;
        private readonly IGlobalConfiguration _globalSettings;
        private readonly ISecurityManager _securityManager;
        private readonly IODataWebOperationSubstitution _operationSubstitution;
        private readonly ILog _log;
        private readonly IHamletAvailabilityService _hamletAvailabilityService;
        
        /// <summary>
        /// Type metadata, keyed both by internal type name and by the type id's string form (see
        /// the two GetTypeInfo overloads). Created with a five-minute lifetime.
        /// </summary>
        private readonly ICollectionCache<string, TypeInfo> _typeInfo;
        /// <summary>
        /// Holds one entry under key 0: the DwpTypes mapping from upper-cased type name to external
        /// search type.
        /// </summary>
        private readonly ICollectionCache<int, Dictionary<string, string>> _typeMapCache;
        /// <summary>
        /// Search sessions keyed by the GUID that callers pass back in SearchGlobal. Created with a
        /// ten-minute lifetime.
        /// </summary>
        private readonly ICollectionCache<Guid, SessionInfo> _sessions;

        public SearchService(IExternalSearchService externalSearchService, IAuroraConfigService auroraConfigService,
            IContentWidgetCommonService contentWidgetService, INavigationService navigationService,
            IDataQueryService dataQueryService, ISchemaService schemaService,
            IDbProvider dbProvider, ICacheProvider cacheProvider,
            IGlobalConfiguration globalSettings, ISecurityManager securityManager,
            IODataWebOperationSubstitution oDataWebOperationSubstitution, ILog log,
            IHamletAvailabilityService hamletAvailabilityService)
        {
            _searchService = externalSearchService;
            _auroraService = auroraConfigService;
            _contentWidgetService = contentWidgetService;
            _navigationService = navigationService;
            _dataQuery = dataQueryService;
            _schemaService = schemaService;
            _dbProvider = dbProvider;
            _globalSettings = globalSettings;
            _securityManager = securityManager;
            _operationSubstitution = oDataWebOperationSubstitution;
            _log = log;
            _hamletAvailabilityService = hamletAvailabilityService;
            _typeInfo = cacheProvider.Create<string, TypeInfo>("typeInfo", TimeSpan.FromMinutes(5));
            _typeMapCache = cacheProvider.Create<int, Dictionary<string, string>>("typeMap", TimeSpan.FromMinutes(5));
            _sessions = cacheProvider.Create<Guid, SessionInfo>("sessions", TimeSpan.FromMinutes(10));
        }

        /// <summary>
        /// Portal application id from global settings; UseFts compares it with the session's
        /// application.
        /// </summary>
        private Guid SspAppId => _globalSettings.General.PortalApplication;


        /// <summary>
        /// On the first call for a session GUID, the text and type filters are stored. Later calls
        /// with the same GUID reuse them and ignore the new searchedText and types, while orderBy
        /// is read on every call. A null session gets a new GUID, so every such call starts a fresh
        /// session.
        /// </summary>
        public SearchResult[] SearchGlobal(string searchedText, Guid applicationId, string[] types, string orderBy, Guid? session)
        {
            var sessionGuid = session ?? Guid.NewGuid();
            if (!_sessions.TryGetEntry(sessionGuid, out var sessionInfo))
            {
                var hamletEnabled = _hamletAvailabilityService.IsHamletEnabled(applicationId);
                sessionInfo = new SessionInfo {
                    SkipForNextSearch = 0,
                    SearchText = searchedText,
                    TypeFilters = GetSearchedTypeFilters(applicationId, types),
                    UseHamlet = hamletEnabled,
                    ApplicationId = applicationId,
                    TryToQuickPick = true
                };
                _sessions.AddEntry(sessionGuid, sessionInfo);
            }

            // Runs before any search, so an unsupported orderBy throws without touching the
            // session's paging state.
            var sorting = ToSortingOption(orderBy);
            if (!sessionInfo.UseHamlet)
            {
                return GetData(sessionInfo, null, sorting);
            }

            try
            {
                // The quick-pick attempt always uses Sorting.None. GetData clears TryToQuickPick,
                // so only the first call of a session can return quick picks. With UseHamlet set,
                // GetData does not fall back to a full database search. If there are no quick
                // picks, the external search pages through results, and types == null lets it
                // search all types.
                var quickPicks = sessionInfo.TryToQuickPick ? GetData(sessionInfo, null, Sorting.None) : Array.Empty<SearchResult>();
                return quickPicks.Length != 0 ? quickPicks : SearchGlobalWithExternalSearch(sessionInfo, types == null);
            }
            catch
            {
                // Any failure in the external route switches the session to database search for
                // the rest of its life, and this call returns the database results in the
                // requested order.
                sessionInfo.UseHamlet = false;
                return GetData(sessionInfo, null, sorting);
            }
        }

        
        #region Global Search Configuration

        /// <summary>
        /// When the feature is enabled, only types whose names are keys of the DwpTypes mapping are
        /// offered (case-insensitive), because only those can be mapped for the external search.
        /// </summary>
        public SearchSettings GetSearchSettings(Guid applicationId)
        {
            var hamletEnabled = _hamletAvailabilityService.IsHamletEnabled(applicationId);
            var hamletTypes = GetTypeMapping().Keys;

            return new SearchSettings
            {
                UseHamlet = hamletEnabled,
                Types = hamletEnabled ? GetSearchedTypes(applicationId).Where(t => hamletTypes.Contains(t.Name, StringComparer.OrdinalIgnoreCase)).ToArray() : GetSearchedTypes(applicationId), 
                HideTicketCreationFromGlobalSearch = _globalSettings.General.HideTicketCreationFromGlobalSearch,
                HideOptionAll = _globalSettings.General.HideOptionAllFromGlobalSearch
            };
        }

        private string[] GetAllAvailableTypes() => _schemaService.GetAllTypes().Select(t => t.InternalName).ToArray();

        /// <summary>
        /// Flattens the entities of every searched widget. A type is active by default if any
        /// widget listing it under that exact name has ActivateContextInGlobalSearchByDefault.
        /// Grouping is case-sensitive while DistinctBy ignores case and keeps the first group, so
        /// "Foo" and "foo" from different widgets do not merge their flags. Types the user cannot
        /// read, or that the schema lacks, are dropped.
        /// </summary>
        private SearchedTypeInfo[] GetSearchedTypes(Guid applicationId)
        {
            var allTypes = GetAllAvailableTypes();

            return GetSearchedDatasets(applicationId)
                .SelectMany(w => (w.Entities ?? Array.Empty<Pandora.Contracts.ContentWidget.ContentWidgetEntity>()).Select(e => (e.Name, w.ActivateContextInGlobalSearchByDefault)))
                .GroupBy(g => g.Name)
                .Select(g => (g.Key, g.Any(a => a.ActivateContextInGlobalSearchByDefault)))
                .DistinctBy(g => g.Key, StringComparer.OrdinalIgnoreCase)
                .Where(e => _securityManager.GetPermissions(e.Item1).CanRead && allTypes.Contains(e.Item1, StringComparer.OrdinalIgnoreCase))
                .Select(e =>
                {
                    var typeInfo = GetTypeInfo(e.Item1);
                    return new SearchedTypeInfo {
                            Name = e.Item1,
                            ActiveByDefault = e.Item2,
                            Title = typeInfo.Title,
                            Icon = typeInfo.Icon
                        };
                })
                .ToArray();
        }

        #endregion


        #region Static helpers

        /// <summary>
        /// Matching is case-sensitive. "score" and null both keep the order the search produced.
        /// </summary>
        private static Sorting ToSortingOption(string orderBy)
        {
            return orderBy switch
            {
                null => Sorting.None,
                "score" => Sorting.None,
                "date" => Sorting.Date,
                "title" => Sorting.Title,
                _ => throw new PandoraException("Invalid sorting option")
            };
        }

        /// <summary>
        /// In "and" mode, blank filters are dropped and the rest are de-duplicated ignoring case
        /// and wrapped in parentheses. For example, ["a", "", "A", "b"] becomes "(a) and (b)", and
        /// an all-blank list becomes "". In "or" mode, a single blank entry means "no restriction",
        /// which makes the whole disjunction true, so "1 = 1" is returned. Otherwise the entries
        /// are joined with " or ", and an empty list yields "".
        /// </summary>
        private static string CombineFilters(ICollection<string> filters, string logicalOperator = "and")
        {
            return "and".Equals(logicalOperator, StringComparison.OrdinalIgnoreCase)
                ? string.Join(" and ", filters.Where(HasValue).Distinct(StringComparer.OrdinalIgnoreCase).Select(f => "(" + f + ")"))
                : filters.Any(HasNoValue) ? "1 = 1" : string.Join(" or ", filters.Distinct(StringComparer.OrdinalIgnoreCase).Select(f => "(" + f + ")"));
        }

        private static bool HasValue(string source) => !HasNoValue(source);

        private static bool HasNoValue(string source) => string.IsNullOrWhiteSpace(source);

        #endregion


        /// <summary>
        /// A null input gives an empty array. Names are upper-cased and translated through the
        /// DwpTypes mapping; names without a mapping stay upper-cased. The result is de-duplicated
        /// and sorted. A mapping value can be null when a config item has no metadata type.
        /// </summary>
        private string[] MapTypes(IEnumerable<string> types)
        {
            return types?
           .Where(t => t != null)
           .Select(t => t.ToUpperInvariant())
           .Select(t => GetTypeMapping().TryGetValue(t, out var res) ? res : t)
           .Distinct()
           .OrderBy(t => t)
           .ToArray() ?? Array.Empty<string>();
        }

        /// <summary>
        /// Built once per cache lifetime under key 0. A missing or non-array DwpTypes configuration
        /// yields an empty mapping, and that empty mapping is also cached. Every configurationItems
        /// name in an item maps to that item's metaData.type (either spelling of the key). A name
        /// seen again later overwrites the earlier entry.
        /// </summary>
        private Dictionary<string, string> GetTypeMapping() => _typeMapCache.AddOrGetExisting(0, () =>
        {
            var typeMapping = new Dictionary<string, string>();
            if (!(_auroraService.GetConfiguration("DwpTypes") is JArray config)) return typeMapping;

            foreach (var item in config)
            {
                if (!(item["configurationItems"] is JArray items)) continue;

                var names = items.Select(ci => ci["name"]?.Value<string>().ToUpperInvariant()).Where(name => name != null);
                foreach (var name in names)
                {
                    typeMapping[name] = (item["metaData"] ?? item["metadata"])?["type"]?.Value<string>();
                }
            }

            return typeMapping;
        });

        /// <summary>
        /// Hands the external service the mapped types, the page size, the session's skip offset
        /// and a callback that resolves each page of hits against the database. Hits without a
        /// matching database row are discarded in the callback, so the service may ask for more to
        /// fill a page.
        /// </summary>
        private SearchResult[] SearchGlobalWithExternalSearch(SessionInfo session, bool allTypes)
        {
            var typeMapping = GetTypeMapping();
            var types = allTypes ? null : session.TypeFilters.Keys;
            var result = _searchService.Search<SearchResult>(session.SearchText, MapTypes(types), PageSize, sr =>
            {
                var searchResults = (sr == null ? new SearchResultItem[0] : sr.ToArray()) ?? new SearchResultItem[0];
                var idFilter = GetObjectIdFilter(searchResults.Select(i => i.Id));
                // A page with no ids produces a blank filter. Returning early avoids a database
                // query that would otherwise run without an id restriction.
                if (HasNoValue(idFilter))
                {
                    return Array.Empty<KeyValuePair<SearchResultItem, SearchResult>>();
                }

                // Reverse lookup from external type back to schema types. With the mapping {"X1":
                // "ticket", "X2": "ticket"}, a hit of type "Ticket" yields X1 and X2, so both of
                // their type filters are kept for the database lookup.
                var foundTypes = searchResults.Select(r => r.Type.ToUpperInvariant()).Distinct().SelectMany(t => typeMapping.Where(m => m.Value?.ToUpperInvariant() == t).Select(m => m.Key.ToUpperInvariant()));

                // Overwrite session relevant values with the ones for the search result
                var searchedSession = new SessionInfo
                {
                    TypeFilters = session.TypeFilters.Where(t => foundTypes.Contains(t.Key, StringComparer.OrdinalIgnoreCase)).ToDictionary(t => t.Key, t => t.Value),
                    ApplicationId = session.ApplicationId,
                    SearchText = null
                };

                // The temporary session has TryToQuickPick false and SearchText null, so GetData
                // runs a single full search restricted only by the id filter and the type filters.
                var data = GetData(searchedSession, idFilter, Sorting.None);

                var records = new List<KeyValuePair<SearchResultItem, SearchResult>>();

                // We now need to create key/value pairs of each found item
                // and the corresponding data. This step is necessary because search results are not garanteed to be in the same order as the data results.
                // Those search results don't correspond to a data result are filtered out. This can happen,
                // e.g. if multiple persistent states of one object are in the index.
                records.AddRange(searchResults.Select(r => new KeyValuePair<SearchResultItem, SearchResult>(r, Array.Find(data, d => d.ObjectId == r.Id))).Where(r => r.Value != null));

                return records;

            }, session.SkipForNextSearch);

            // Stores where the next call with this session continues, so repeated SearchGlobal
            // calls page forward through the external results.
            session.SkipForNextSearch = result.LastFoundItemIndex + 1;

            return result.Results;
        }

        private static string GetObjectIdFilter(IEnumerable<Guid> ids) => AsqlHelper.BuildInCondition("[Expression-ObjectId]", ids);

        /// <summary>
        /// Queries a substitution table directly when the SubstituteData names one. The escaped
        /// search text becomes an OR of "column like '%text%'" over SearchColumns, ANDed with the
        /// existing filter. This assigns searchData.FilterExpression in place; PerformSearch puts
        /// the saved filter back after SearchInternal returns. Unknown types return nothing.
        /// </summary>
        private IEnumerable<SearchResult> GetSubstitutedData(string type, SubstituteData searchData, string searchText, Sorting sorting)
        {
            var typeInfo = GetTypeInfo(type);
            if (typeInfo == null)
            {
                return Array.Empty<SearchResult>();
            }

            if (HasValue(searchText))
            {
                searchText = AsqlHelper.PrepareLikeStatementValue(searchText);
                searchData.FilterExpression = CombineFilters(new List<string> { searchData.FilterExpression, CombineFilters(searchData.SearchColumns.Select(c => $"{c} like '%{searchText}%'").ToList(), "or") }, "and");
            }

            // Date sorts newest first on DateSortColumn, Title sorts ascending on TitleSortColumn,
            // and anything else leaves the table order alone.
            var order = sorting switch
            {
                Sorting.Date => new Order { Column = searchData.DateSortColumn, Type = OrderType.Descending },
                Sorting.Title => new Order { Column = searchData.TitleSortColumn, Type = OrderType.Ascending },
                _ => null
            };

            var options = new QueryOptions { WhereExpression = searchData.FilterExpression, OrderBy = order == null ? null : new[] { order } };
            // ObjectId and TimeStamp are read with the DataRow indexer, so the table must provide
            // them. The other columns go through GetValue and become null when absent. With a
            // DescriptionTemplate, Description1 and Description2 fill {0} and {1}.
            return _dbProvider.GetData(searchData.Table, searchData.Columns, options, row => new SearchResult
            {
                ObjectId = ConvertHelper.ParseGuid(row["ObjectId"]),
                Type = type,
                Title = GetValue(row, "Title"),
                Description = searchData.DescriptionTemplate == null ? HtmlToPlainText(GetValue(row, "Description")) : HtmlToPlainText(string.Format(searchData.DescriptionTemplate, GetValue(row, "Description1"), GetValue(row, "Description2"))),
                Rating = GetValue(row, "Rating"),
                Status = GetValue(row, "Status"),
                Image = GetValue(row, "Image"),
                Icon = typeInfo.Icon,
                Color = typeInfo.Color,
                TimeStamp = ParseTimeStamp(row["TimeStamp"])
            });
        }

        /// <summary>
        /// A byte array, such as a row version, is read as a big-endian hex number. For example,
        /// bytes 00 00 00 00 00 00 01 2C give "000000000000012C", which is 300. An 8-byte value
        /// whose first byte is 0x80 or higher comes out negative. Any non-byte[] value, including
        /// null, gives 0.
        /// </summary>
        private static long ParseTimeStamp(object value)
        {
            return value is byte[] bytes ? Convert.ToInt64(BitConverter.ToString(bytes).Replace("-", ""), 16) : 0;
        }

        /// <summary>
        /// Name of the data-query column whose localized title serves as a format template for the
        /// description, with {0} taking the column's value.
        /// </summary>
        private const string SearchDescriptionColumnName = "SearchDescription";

        /// <summary>
        /// Builds one data-query request for all types of a group, using the group's filter, a page
        /// size of 20, sorting on the system timestamp or display name, and the raw search text.
        /// The data query definition supplies the columns, the optional description template and
        /// the status column. A column named State or Status is preferred over one that only
        /// matches the State expression.
        /// </summary>
        private IEnumerable<SearchResult> GetDataQueryData(string[] types, SubstituteData searchData, string searchText, Sorting sorting,
            Guid dataQueryId)
        {

            var query = new DataQueryRequestInfo
            {
                DataQueryId = dataQueryId,
                FilterExpression = searchData.FilterExpression,
                EntityTypes = types,
                PageSize = PageSize,
                OrderBy = sorting switch
                {
                    Sorting.Date => new[] { new Order { Column = "Sys-TimeStamp", Type = OrderType.Descending } },
                    Sorting.Title => new[] { new Order { Column = "Sys-DisplayName", Type = OrderType.Ascending } },
                    _ => null
                },
                Search = searchText
            };

            var dataQueryInfo = _dataQuery.Get(dataQueryId, default(DeviceType), string.Join(",", types));
            var columns = dataQueryInfo.Columns;
            var descriptionColumn = Array.Find(columns, c => c.Name == SearchDescriptionColumnName);
            var descriptionTemplate = descriptionColumn == null ? null : _dataQuery.GetColumnLocalizedTitle(descriptionColumn.Id);
            var statusColumn = columns.Where(c => c.Expression.Equals("T(SPSCommonClassBase).State", StringComparison.OrdinalIgnoreCase) || c.Name == "State" || c.Name == "Status")
            .OrderByDescending(c => c.Name == "State" || c.Name == "Status").FirstOrDefault();
            var statusColumnName = statusColumn?.Name;
            var hasRating = types.Any(t => GetTypeInfo(t).HasRating);

            // In display-string-only mode, the fetched columns shrink to the description columns,
            // the status column and a synthetic Rating column. Each column is copied with
            // IsKeyword cleared.
            if (_globalSettings.General.GlobalSearchOnlyByDisplayString)
            {
                var fetchColumns = columns.Where(c => c.Name == SearchDescriptionColumnName || c.Name == "Description").ToList();
                if (statusColumn != null)
                    fetchColumns.Add(statusColumn);
                if (hasRating)
                    fetchColumns.Add(new DataQueryColumn { Name = "Rating", Expression = "T(SPSRatingSummaryClassBase).Average", ValueType = Services.Description.Contracts.ColumnType.Double });

                columns = fetchColumns.Select(c => new DataQueryColumn(c) { IsKeyword = false }).ToArray();
            }

            var result = _dataQuery.GetDataSlim(query, columns);
            // Nothing is read when TotalCount is zero or negative. The projection is lazy and runs
            // when CollectResults enumerates it. Each row's type is resolved from its type id
            // through the id-keyed cache.
            return result.TotalCount <= 0 ? Array.Empty<SearchResult>() : result.Data.Rows.Cast<DataRow>().Select(row =>
            {
                var type = GetTypeInfo(ConvertHelper.ParseGuid(row["Expression-TypeId"]));
                return new SearchResult
                {
                    ObjectId = ConvertHelper.ParseGuid(row["Sys-ObjectId"]),
                    Type = type.Name,
                    Title = GetValue(row, "Sys-DisplayName"),
                    Description = HtmlToPlainText(descriptionTemplate == null ? GetValue(row, "Description") : string.Format(descriptionTemplate, GetValue(row, SearchDescriptionColumnName))),
                    Rating = hasRating ? GetValue(row, "Rating") : null,
                    Status = GetValue(row, "Sys-EntityState") ?? (statusColumnName == null ? null : GetValue(row, statusColumnName + "_Value") ?? GetValue(row, statusColumnName)),
                    Icon = type.Icon,
                    Color = type.Color,
                    TimeStamp = ParseTimeStamp(row["Sys-TimeStamp"]),
                };
            });
        }

        /// <summary>
        /// Uses the current culture's neutral parent LCID when it has one. For example, de-CH gives
        /// the LCID of de (7). A neutral culture such as en, whose parent is invariant, uses its
        /// own LCID (9).
        /// </summary>
        private static int GetLcidForSearchSp() => Thread.CurrentThread.CurrentCulture.Parent.LCID == CultureInfo.InvariantCulture.LCID ? Thread.CurrentThread.CurrentCulture.LCID : Thread.CurrentThread.CurrentCulture.Parent.LCID;

        /// <summary>
        /// Guid.Empty when the current principal is not an IM42Principal.
        /// </summary>
        public Guid UserId => (Thread.CurrentPrincipal as IM42Principal)?.InteractivePrincipal.M42Identity.UserFragmentID ?? Guid.Empty;

        /// <summary>
        /// Runs the knowledge-base search procedure with the prepared full-text term, the caller's
        /// LCID and user, and old versions excluded. The ID column of each row is read as a GUID.
        /// </summary>
        private Guid[] FindKb(string searchedText) => _dbProvider.ExecuteStoredProcedure("dbo.usp_KBSearchExecute", r => r.GetGuid(r.GetOrdinal("ID")), c =>
        {
            // It's more complex, but we need to dynamically analyze the parameters, cannot insert default values for all parameters
            DbExtensions.AddParameter(c, "@FulltextTerm", PrepareTextForFtsSearch(searchedText));
            DbExtensions.AddParameter(c, "@ArticleID", DBNull.Value);
            DbExtensions.AddParameter(c, "@Subject", DBNull.Value);
            DbExtensions.AddParameter(c, "@Category", DBNull.Value);
            DbExtensions.AddParameter(c, "@Keywords", DBNull.Value);
            DbExtensions.AddParameter(c, "@Type", DBNull.Value);
            DbExtensions.AddParameter(c, "@State", DBNull.Value);
            DbExtensions.AddParameter(c, "@Operator", DBNull.Value);
            DbExtensions.AddParameter(c, "@OnlyPublishedToSSP", DBNull.Value);
            DbExtensions.AddParameter(c, "@MaxSolutionExcerptLength", DBNull.Value);
            DbExtensions.AddParameter(c, "@LCID", GetLcidForSearchSp());
            DbExtensions.AddParameter(c, "@UserID", UserId);
            DbExtensions.AddParameter(c, "@ExcludeOldVersions", true);
        });

        /// <summary>
        /// Runs the ticket search procedure for one type, identified by its schema type id, with
        /// operator "And". The security condition limits results to rows whose Queue is null.
        /// </summary>
        private Guid[] FindTicket(string searchedText, string type) => _dbProvider.ExecuteStoredProcedure("dbo.usp_TicketSearchExecute", r => r.GetGuid(r.GetOrdinal("ID")), c =>
        {
            // It's more complex, but we need to dynamically analyze the parameters, cannot insert default values for all parameters
            DbExtensions.AddParameter(c, "@FulltextTerm", PrepareTextForFtsSearch(searchedText));
            DbExtensions.AddParameter(c, "@TypeID", GetTypeInfo(type).Id);
            DbExtensions.AddParameter(c, "@TicketID", DBNull.Value);
            DbExtensions.AddParameter(c, "@Subject", DBNull.Value);
            DbExtensions.AddParameter(c, "@Category", DBNull.Value);
            DbExtensions.AddParameter(c, "@State", DBNull.Value);
            DbExtensions.AddParameter(c, "@StateReason", DBNull.Value);
            DbExtensions.AddParameter(c, "@Operator", "And");
            DbExtensions.AddParameter(c, "@Service", DBNull.Value);
            DbExtensions.AddParameter(c, "@Asset", DBNull.Value);
            DbExtensions.AddParameter(c, "@ConsiderArchived", DBNull.Value);
            DbExtensions.AddParameter(c, "@CurrentUserID", UserId);
            DbExtensions.AddParameter(c, "@LCID", GetLcidForSearchSp());
            DbExtensions.AddParameter(c, "@SecurityCondition", "[a].Queue IS NULL");
        });


        /// <summary>
        /// Null or empty text gives "". Single quotes are doubled and double quotes become two
        /// single quotes. Text containing "&amp;" becomes one quoted prefix phrase, so "a&amp;b c"
        /// becomes "\"a&amp;b c*\"". Otherwise each run of non-whitespace becomes a quoted prefix
        /// term, joined with " and ", so "foo bar" becomes "\"foo*\" and \"bar*\"". Whitespace-only
        /// text yields "".
        /// </summary>
        public static string PrepareTextForFtsSearch(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            
            text = text.Trim().Replace("'", "''").Replace("\"", "''");

            // & cannot be used as a separator in freetext queries ...
            return text.Contains("&") ? "\"" + text + "*\"" : string.Join(" and ", Regex.Matches(text, @"[\S*]+", RegexOptions.IgnoreCase).Cast<Match>().Select(m => "\"" + m.Value + "*\""));
        }

        /// <summary>
        /// Resolves the id to an internal name and delegates. This fills both the id-string key and
        /// the name key of the same cache.
        /// </summary>
        private TypeInfo GetTypeInfo(Guid typeId) => _typeInfo.AddOrGetExisting(typeId.ToString(), () => GetTypeInfo(_schemaService.GetTypeById(typeId).InternalName));

        /// <summary>
        /// The auto-number pattern is the escaped prefix followed by exactly N digits, ignoring
        /// case and without anchors, so it also matches inside longer text. For example, prefix INC
        /// with 5 digits matches "inc00042" within "see inc000421". There is no pattern when the
        /// prefix is empty or the digit count is below 1. Titles are keyed by each culture LCID the
        /// configuration item carries.
        /// </summary>
        private TypeInfo GetTypeInfo(string typeName) => _typeInfo.AddOrGetExisting(typeName, () =>
        {
            var type = _schemaService.GetType(typeName);
            var ci = _schemaService.GetConfigurationItemByName(typeName);
            var typeInfo = new TypeInfo
            {
                Color = type.Color,
                Name = typeName,
                Icon = type.Icon,
                Id = type.Id,
                AutoNumberingPattern = string.IsNullOrEmpty(ci.AutoNumberPrefix) || ci.AutoNumberDigits < 1 ? null : new Regex($@"{Regex.Escape(ci.AutoNumberPrefix)}\d{{{ci.AutoNumberDigits}}}", RegexOptions.IgnoreCase),
                AutoNumberingAttribute = ci.AutoNumberAttribute?.DbColumnName,
                Titles = ci.CultureValueLCIDs.ToDictionary(v => v, v => ci.GetDisplayName(v))
            };

            // Related mandatory classes, ordered so the type's base class comes first.
            // MapTypesToDataQuery tries them in this order.
            typeInfo.SearchClasses = ci.RelatedClassesSingleMandatory?.Select(c => c.Name).OrderByDescending(c => c == type.BaseClass.InternalName).ToArray() ?? Array.Empty<string>();
            // True when the rating summary class is related either as a mandatory or as an
            // optional single class.
            typeInfo.HasRating = ci.RelatedClassesSingleMandatory?.Any(c => c.Name == RatingClass) == true || ci.RelatedClassesSingleOptional?.Any(c => c.Name == RatingClass) == true;

            return typeInfo;
        });

        private const string RatingClass = "SPSRatingSummaryClassBase";

        /// <summary>
        /// Returns null for a column the row's table does not have, instead of throwing like the
        /// indexer would.
        /// </summary>
        private static string GetValue(DataRow row, string columnName) => row.Table.Columns.Contains(columnName) ? ConvertHelper.ParseString(row[columnName]) : null;

        #region Parsing of stored search options

        /// <summary>
        /// Keeps data-query widgets that have a query id and entities, are referenced by a
        /// navigation item marked available in search with implementation type "D", and are either
        /// unrestricted or list this application. Each non-blank entry in Applications must parse
        /// as a GUID, or new Guid throws.
        /// </summary>
        private ContentWidgetInfo[] GetSearchedDatasets(Guid applicationId)
        {
            // Get data queries from ssp dataquery widgets
            var navItems = _navigationService.GetRawNavigation(applicationId, true, true).Cast<NavigationItemInfo>().Where(n => n.AvailableInSearch && n.ImplementationType == "D").ToArray();
             return _contentWidgetService.GetWidgets().Where(w => w.WidgetType == ContentWidgetType.DataQuery && w.DataQueryId != Guid.Empty && w.Entities != null && Array.Exists(navItems, n => n.Widget == w.Id) && (HasNoValue(w.Applications) || w.Applications.Split(',').Where(HasValue).Select(s => new Guid(s.Trim())).Contains(applicationId))).ToArray();
        }

        /// <summary>
        /// Builds one SubstituteData per allowed type. An operation substitution for the data
        /// query's operation wins, with the query's primary filter ANDed in. Otherwise the widget
        /// filter and the primary filter are ANDed and wrapped in T(SchemaClass)[...]. Entity names
        /// are matched against validTypes case-sensitively. When several widgets list the same
        /// type, CombineIfNecessary ORs their filters.
        /// </summary>
        public Dictionary<string, SubstituteData> GetSearchedTypeFilters(Guid applicationId, IEnumerable<string> allowedTypes)
        {
            var validTypes = GetAllowedTypes(allowedTypes);

            var searchInfo = new Dictionary<string, List<SubstituteData>>();

            // Get filter expressions for each schema-class for each relevant data query
            foreach (var widget in GetSearchedDatasets(applicationId))
            {
                var dataQuery = _dataQuery.Get(widget.DataQueryId, (DeviceType?)null, null);

                // Parse relevant schema classes and get corresponding filter expressions
                foreach (var entity in widget.Entities.Where(t => validTypes.Contains(t.Name)))
                {
                    // Combine substituted filters from operations and filters from ssp widgets
                    var operationSubstitution = _operationSubstitution.Get(dataQuery.Operation, entity.Name);
                    SubstituteData substituteData;
                    if (operationSubstitution != null)
                    {
                        operationSubstitution.FilterExpression = CombineFilters(new List<string> { operationSubstitution.FilterExpression, dataQuery.PrimaryFilter });
                        substituteData = operationSubstitution;
                    }
                    else
                    {
                        var prefilter = CombineFilters(new List<string> { widget.FilterExpression, dataQuery.PrimaryFilter });
                        // For example, widget filter "A", primary filter "B" and class X give
                        // "T(X)[(A) and (B)]". A blank combination stays unwrapped, meaning no
                        // restriction.
                        substituteData = new SubstituteData { FilterExpression = string.IsNullOrEmpty(prefilter) ? prefilter : $"T({dataQuery.SchemaClassName})[{prefilter}]" };
                    }

                    if (searchInfo.TryGetValue(entity.Name, out var filters))
                    {
                        filters.Add(substituteData);
                    }
                    else
                    {
                        searchInfo[entity.Name] = new List<SubstituteData> { substituteData };
                    }
                }
            }

            return searchInfo.ToDictionary(p => p.Key, p => CombineIfNecessary(p.Value));
        }

        /// <summary>
        /// Each type walks its SearchClasses and takes the first class that has a data query
        /// without SQL and without an operation. A data query found earlier for a class is reused,
        /// and types that match no class are dropped. Within one data query, types with identical
        /// filter text (case-sensitive) form one search entry. That entry carries the first type's
        /// SubstituteData instance itself, adapted to the query's schema class.
        /// </summary>
        private (Guid Id, string[], SubstituteData)[] MapTypesToDataQuery(IDictionary<string, SubstituteData> typeFilters)
        {
            // We try to group types that belong to the same data query to reduce number of search operations on the db
            var typesToDataQueryMap = new Dictionary<Guid, (string SchemaClassName, List<string> types)>();

            // Map types to data query ids (search for a data query within it's related class and all related super classes).
            // Remember schema-classes that cannot be mapped to a data query due to missing data queries
            var dataQueries = new Dictionary<string, Guid>();
            foreach (var filter in typeFilters)
            {
                var type = filter.Key;
                foreach (var className in GetTypeInfo(type).SearchClasses)
                {
                    if (dataQueries.TryGetValue(className, out var id))
                    {
                        AddToExistingOrCreateNew(id, type);
                        break;
                    }

                    var dataQuery = _dataQuery.GetAllByClassName(className).FirstOrDefault(dq => HasNoValue(dq.SqlQuery) && dq.Operation == Guid.Empty);
                    if (dataQuery == null)
                    {
                        continue;
                    }

                    dataQueries.Add(className, dataQuery.Id);
                    AddToExistingOrCreateNew(dataQuery.Id, type, dataQuery.SchemaClassName);
                    break;
                }
            }

            // Prepare search
            var searchInfo = new List<(Guid Id, string[], SubstituteData)>();
            foreach (var typeGroup in typesToDataQueryMap)
            {
                searchInfo.AddRange(typeGroup.Value.types.GroupBy(m => typeFilters[m].FilterExpression).Select(filterGroup => (typeGroup.Key, filterGroup.ToArray(), AdaptFilterExpression(typeGroup.Value.SchemaClassName, typeFilters[filterGroup.First()]))));
            }

            return searchInfo.ToArray();

            // The schema class is recorded only when the entry is created; later types just join
            // the list.
            void AddToExistingOrCreateNew(Guid dataQuery, string type, string schemaClass = null)
            {
                if (typesToDataQueryMap.ContainsKey(dataQuery))
                {
                    typesToDataQueryMap[dataQuery].types.Add(type);
                }
                else
                {
                    typesToDataQueryMap[dataQuery] = (schemaClass, new List<string>(1) {type});
                }
            }
        }

        /// <summary>
        /// Unwraps each T(schemaClass)[...] to its inner text, unless the substitution service
        /// built the object. The leading lookahead requires an even number of quotes after the
        /// match start, so text inside string literals is left alone. The balancing group d allows
        /// nested brackets, and quoted runs are skipped. For example, with class X, "T(X)[(A) and
        /// (B[1])]" becomes "(A) and (B[1])". The change is made in place on the object passed in.
        /// </summary>
        private SubstituteData AdaptFilterExpression(string schemaClass, SubstituteData substituteData)
        {
            // We need to remove schema-class specific filters that might have been set by the data queries
            if (_operationSubstitution.WasConstructedBy(substituteData) == false)
            {
                var regex = $@"(?=(?:[^']*'[^']*')*[^']*$)T\({schemaClass}\)\[(?>'[^']*'|[^\[\]']+|\[(?<d>)|\](?<-d>))*(?(d)(?!))\]";
                // Length of the "T(", name, ")[" prefix; for class X this is 5. The substring also
                // drops the closing "]".
                var skip = ($"T({schemaClass})[").Length;
                substituteData.FilterExpression = Regex.Replace(substituteData.FilterExpression, regex, match => match.Value.Substring(skip, match.Value.Length - skip - 1));
            }

            return substituteData;
        }

        /// <summary>
        /// One item is returned as is. Otherwise the first item with a Table, or else the first
        /// item, is reused and changed in place. Its filter becomes empty, meaning unrestricted,
        /// when any item is unrestricted; otherwise it becomes the OR of all item filters.
        /// </summary>
        internal static SubstituteData CombineIfNecessary(List<SubstituteData> items)
        {
            if (items.Count == 1)
            {
                return items[0];
            }

            var combined = items.FirstOrDefault(d => HasValue(d.Table)) ?? items[0];
            combined.FilterExpression = items.Any(d => HasNoValue(d.FilterExpression)) ? string.Empty : CombineFilters(items.Select(d => d.FilterExpression).ToArray(), "or");
            return combined;
        }

        /// <summary>
        /// A null input means every schema type. Otherwise names are matched ignoring case and
        /// returned in the schema's own casing.
        /// </summary>
        private string[] GetAllowedTypes(IEnumerable<string> types)
        {
            IEnumerable<ObjectTypeInfo> result = _schemaService.GetAllTypes();
            if (types != null)
            {
                result = result.Where(t => types.Contains(t.InternalName, StringComparer.OrdinalIgnoreCase));
            }

            return result.Select(t => t.InternalName).ToArray();
        }

        #endregion

        #region Search

        /// <summary>
        /// Used both as the external search page size and as the data-query page size.
        /// </summary>
        private const int PageSize = 20;

        /// <summary>
        /// Results go into a ConcurrentBag because PerformSearch runs the search entries in
        /// parallel. Quick pick runs first when the session asks for it. If it finds nothing and
        /// Hamlet is off, a full search follows in the same call. The quick-pick flag is cleared
        /// either way. Duplicates by ObjectId keep whichever entry the bag yields first, and with
        /// Sorting.None the output follows the bag's order.
        /// </summary>
        private SearchResult[] GetData(SessionInfo session, string filter = null, Sorting sorting = Sorting.None)
        {
            var result = new ConcurrentBag<SearchResult>();
            var searchInfo = MapTypesToDataQuery(session.TypeFilters);
            PerformSearch(session.TryToQuickPick);
            if (session.UseHamlet == false && session.TryToQuickPick && result.IsEmpty)
            {
                PerformSearch(false);
            }
            session.TryToQuickPick = false;

            // Quick pick runs only for groups whose types all share one non-empty auto-number
            // attribute, ignoring case. Every auto-number found in the session text becomes
            // attribute = 'value', and these are ORed and ANDed with the caller's filter and the
            // group filter. The search then runs without text. For example, attribute
            // TicketNumber, pattern INC\d{5} and text "status of INC00042" give "(TicketNumber =
            // 'INC00042')" ANDed with the rest.
            void PerformSearch(bool quickPick) => Parallel.ForEach(searchInfo, info =>
            {
                var originalFilter = info.Item3.FilterExpression;
                if (quickPick)
                {
                    var types = info.Item2.Select(GetTypeInfo).ToArray();
                    var autoNumers = types.Select(t => t.AutoNumberingAttribute?.ToLowerInvariant()).Distinct().ToArray();
                    // different auto numbering attributes -> don't optimize (e.g. KBs vs. Tickets)
                    if (types.Length == 0 || autoNumers.Length != 1 || string.IsNullOrEmpty(autoNumers[0])) return;

                    var matches = FindAutoNumbers(types).Where(p => Array.Exists(types, type => Array.Exists(GetSearchClasses(type), t => t.AutoNumberingPattern?.IsMatch(p) ?? false)));
                    var search = matches.ToArray();
                    if (search.Length == 0) return;

                    var extended = new List<string>();
                    extended.AddRange(search.Select(pattern => types[0].AutoNumberingAttribute + $" = '{pattern}'"));
                    var idFilter = CombineFilters(extended, "or");
                    // This replaces the FilterExpression on the shared SubstituteData instance.
                    // The objects come from the session's TypeFilters, so the original filter is
                    // put back after the search.
                    info.Item3.FilterExpression = CombineFilters(new List<string> { idFilter, filter, info.Item3.FilterExpression }, "and");
                    SearchInternal(info.Item2, info.Item1, info.Item3, null, true);
                    info.Item3.FilterExpression = originalFilter;
                }
                else
                {
                    // A full search ANDs the caller's filter (such as the external id filter) with
                    // the group filter and searches with the session text.
                    info.Item3.FilterExpression = CombineFilters(new List<string> { filter, info.Item3.FilterExpression }, "and");
                    SearchInternal(info.Item2, info.Item1, info.Item3, session.SearchText, false);
                    info.Item3.FilterExpression = originalFilter;
                }
            });

            // When full-text search is enabled for the application and there is search text, the
            // stored procedures turn each FTS type into an id filter. Those types are then
            // collected with empty text, since the ids already carry the match. FTS types leave
            // the regular search even when no id filter came back. Any exception is logged per
            // group, so the other parallel groups still add their results.
            void SearchInternal(string[] types, Guid dataQuery, SubstituteData filters, string searchedText, bool isQuickPick)
            {
                try
                {
                    // Use fts where possible --> Limit results to certain queries (removes unnecessary order-by clauses which are intended to optimize fts queries)
                    var ftsTypes = UseFts(session.ApplicationId) ? types.Where(t => IsFtsType(t)).ToArray() : Array.Empty<string>();
                    if (ftsTypes.Length != 0 && !string.IsNullOrEmpty(searchedText))
                    {
                        var idFilters = ftsTypes.Select(type => GetIdFilterFromFts(type, searchedText)).Where(f => f != null).ToArray();
                        if (idFilters.Length != 0)
                        {
                            var filterWithoutFts = filters.FilterExpression;
                            filters.FilterExpression = CombineFilters(new List<string> { filters.FilterExpression, CombineFilters(idFilters, "or") }, "and");
                            CollectResults(ftsTypes, dataQuery, filters, "", isQuickPick);
                            filters.FilterExpression = filterWithoutFts;
                        }

                        // ... and use the standard search for all remaining types
                        types = types.Except(ftsTypes).ToArray();
                    }

                    if (types.Length != 0)
                    {
                        CollectResults(types, dataQuery, filters, searchedText, isQuickPick);
                    }
                }
                catch (Exception x)
                {
                    _log.Error($"Search failed for DataQuery \"{dataQuery}\", types: {(types == null ? "none" : string.Join(",", types))}. Ignoring it to display the rest", x);
                }
            }

            // A SubstituteData with a Table is queried once per type; otherwise the data query
            // serves all types of the group in one request. Every result is marked with the pass
            // that found it.
            void CollectResults(string[] types, Guid dataQuery, SubstituteData searchData, string searchedText, bool isQuickPick)
            {
                // We prefer to use the simple table query if we have no custom data query
                if (HasValue(searchData.Table))
                {
                    foreach (var type in types)
                    {
                        foreach (var resultItem in GetSubstitutedData(type, searchData, searchedText, sorting))
                        {
                            resultItem.IsQuickPick = isQuickPick;
                            result.Add(resultItem);
                        }
                    }
                }
                else
                {
                    foreach (var resultItem in GetDataQueryData(types, searchData, searchedText, sorting, dataQuery))
                    {
                        resultItem.IsQuickPick = isQuickPick;
                        result.Add(resultItem);
                    }
                }
            }

            // Collects the distinct auto-numbers found in the session text by the patterns of each
            // type and of its related search classes.
            string[] FindAutoNumbers(TypeInfo[] types) => types.SelectMany(type => MatchAutoNumbers(GetSearchClasses(type))).Distinct().ToArray();

            string[] MatchAutoNumbers(TypeInfo[] types) => types.Where(t => t.AutoNumberingPattern != null).SelectMany(t => t.AutoNumberingPattern.Matches(session.SearchText).Cast<Match>().Select(m => m.Value)).ToArray();

            // result may be filled by a quick-pick pass and a full pass in the same call, so the
            // same object can appear twice before this step.
            var searchResults = result.GroupBy(r => r.ObjectId).Select(g => g.First());
            //apply new sorting
            SearchResult[] searchedData;
            switch (sorting)
            {
                case Sorting.Date:
                    searchedData = searchResults.OrderByDescending(r => r.TimeStamp).ToArray();
                    break;
                case Sorting.Title:
                    searchedData = searchResults.OrderBy(r => r.Title).ToArray();
                    break;
                default:
                    searchedData = searchResults.ToArray();
                    break;
            }
            
            return searchedData;
        }

        private enum Sorting
        {
            None, Title, Date
        }

        /// <summary>
        /// Incident and service request also try each other's patterns and the ticket type's
        /// pattern; every other type uses only its own.
        /// </summary>
        private TypeInfo[] GetSearchClasses(TypeInfo type)
        {
            // Damit sich automatische Ziffernsuche ueber Tickets erstreckt
            return type.Name switch
            {
                "SPSActivityTypeIncident" => new[] { type, GetTypeInfo("SPSActivityTypeServiceRequest"), GetTypeInfo("SPSActivityTypeTicket") },
                "SPSActivityTypeServiceRequest" => new[] { type, GetTypeInfo("SPSActivityTypeIncident"), GetTypeInfo("SPSActivityTypeTicket") },
                _ => new[] { type }
            };
        }

        /// <summary>
        /// True only for the portal application with UseFtsInSsp set, or for the service desk
        /// application with UseFtsInServiceDesk set.
        /// </summary>
        private bool UseFts(Guid applicationId) => (_globalSettings.ServiceDeskConfiguration.UseFtsInSsp && applicationId == SspAppId) ||
                                                   (_globalSettings.ServiceDeskConfiguration.UseFtsInServiceDesk && applicationId == ServiceDeskAppId);

        /// <summary>
        /// Returns null for empty text and for types outside TypesWithFts. Knowledge-base articles
        /// use the KB procedure, and the other FTS types use the ticket procedure with their own
        /// type id.
        /// </summary>
        private string GetIdFilterFromFts(string type, string searchedText)
        {
            if (string.IsNullOrEmpty(searchedText)) return null;

            // Search terms for KBs are compatible with standard indices
            if (string.Equals(type, "SVMKBArticleType", StringComparison.OrdinalIgnoreCase)) return GetObjectIdFilter(FindKb(searchedText));

            return IsFtsType(type, "SVMKBArticleType") ? GetObjectIdFilter(FindTicket(searchedText, type)) : null;
        }

        /// <summary>
        /// Names in exclusions are removed from the list with exact-case comparison before the
        /// case-insensitive match.
        /// </summary>
        private bool IsFtsType(string type, params string[] exclusions) => TypesWithFts.Except(exclusions).Any(t => t.Equals(type, StringComparison.OrdinalIgnoreCase));

        #endregion

        /// <summary>
        /// Blank input, including null, is returned unchanged. Entities are decoded after the tags
        /// are stripped, so encoded markup such as "&amp;lt;b&amp;gt;" remains as the literal text
        /// "&lt;b&gt;".
        /// </summary>
        private static string HtmlToPlainText(string html)
        {
            if (HasNoValue(html)) return html;

            html = StripHtmlRegexes.Aggregate(html, (current, r) => r.Replace(current, " ")).Trim();
            return WebUtility.HtmlDecode(html);
        }

        /// <summary>
        /// Cached per type name and per type id string, and shared across threads through the
        /// cache.
        /// </summary>
        private sealed class TypeInfo
        {
            public string Icon;
            public string Color;
            public string[] SearchClasses;
            public string Name;
            public Guid Id;
            public bool HasRating;
            public IDictionary<int, string> Titles { get; set; }
            public string AutoNumberingAttribute;
            public Regex AutoNumberingPattern;

            /// <summary>
            /// Tries the current culture's LCID, then its parent's, then LCID 9 (English), and
            /// finally falls back to the type's internal name.
            /// </summary>
            public string Title => GetTitle(Thread.CurrentThread.CurrentCulture) ?? Name;

            private string GetTitle(CultureInfo culture) => GetTitle(culture.LCID) ?? GetTitle(culture.Parent.LCID) ?? GetTitle(9);

            private string GetTitle(int lcid) => Titles?.TryGetValue(lcid, out var t) == true ? t : null;
        }

        /// <summary>
        /// Per-session search state. SearchGlobal and GetData change SkipForNextSearch,
        /// TryToQuickPick and UseHamlet in place, and no call writes the entry back to the cache
        /// after those changes.
        /// </summary>
        private sealed class SessionInfo
        {
            public Guid ApplicationId;
            public string SearchText;
            public int SkipForNextSearch;
            public bool TryToQuickPick;
            public IDictionary<string, SubstituteData> TypeFilters;
            public bool UseHamlet;
        }
    }
}
