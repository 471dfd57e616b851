/*
 * Runs the data-query service over the seeded tickets: paging with ordering, keyword search,
 * hidden columns, grouping, aggregations, global search, custom, stored and quick filters, SQL
 * data queries with filter templates and caching, relation reads, creation of data definitions,
 * and the checks made when a SQL query is saved. Before any service is resolved, the constructor
 * sets the type adapter factory, registers a fixed admin profile for U1 and a null global
 * configuration. Each test resolves IDataQueryService anew and reads results through Column, which
 * turns one result column into strings in row order. Some tests write rows with Db first and then
 * query them.
 */
extern alias p007;
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Common;
using Valnonex.Common.Json;
using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Valnonex.Pandora.Contracts;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.Contracts.Settings;
using p007::Valnonex.Pandora.BizLogic.DataQuery;
using p007::Valnonex.Pandora.Persistence.Contracts;
using p007::Valnonex.Pandora.Persistence.Contracts.DataContracts;
using Xunit;

namespace Valnonex.Tests.Part007
{
    /// <summary>
    /// Data queries over the seed's tickets (block "-- 007 data queries"): data definition Q1 "Tickets" (Printer jam 1/10.5/U1,
    /// Mail down 2/20/U2, New laptop 2/700/closed/U1, VPN slow 3/no cost) and SQL data query Q2 "Open tickets".
    /// </summary>
    public class DataQueryTests : Part007Fixture
    {
        /// <summary>
        /// Q1 is the data definition Tickets and Q2 the SQL data query Open tickets; both must
        /// match the seed's ids.
        /// </summary>
        private static readonly Guid Q1 = Id("1d20", 1), Q2 = Id("1d20", 2);

        public DataQueryTests()
        {
            // the platform's projections (set by part 001's registrator in the Host)
            Valnonex.Common.DomainModel.TypeAdapterFactory.SetCurrent(new Adapters());
            // Registered before any service is resolved, so queries run as U1 with admin rights.
            Container.RegisterInstance<IPandoraUserProfile>(new Profile());
            // part 001's global configuration (the preferred currency falls back to it; the profile above gives one)
            Container.RegisterSingletonType<IGlobalConfiguration>(_ => null);
        }

        /// <summary>
        /// Resolved again on every access, after the constructor's registrations.
        /// </summary>
        private IDataQueryService Service => Container.Get<IDataQueryService>();

        /// <summary>
        /// Convert.ToString turns both null and DBNull into the empty string, which is why an
        /// unflagged row reads "" in the quick filter test.
        /// </summary>
        private static string[] Column(DataQueryRequestResult result, string name) =>
            result.Data.Rows.Cast<System.Data.DataRow>().Select(r => Convert.ToString(r[name])).ToArray();

        [Fact]
        public void GetData_ReadsAPageOfTheDataDefinition_OrderedWithReferenceDisplayValues()
        {
            // Costs in descending order are 700 (New laptop), 20 (Mail down), 10.5 and none, so
            // page 1 of size 2 holds New laptop and Mail down; TotalCount counts all 4 rows, not
            // just the page.
            var result = Service.GetData(Q1, new DataQueryRequest { pageSize = 2, page = 1, orderBy = "Cost desc" });

            Assert.Equal(4, result.TotalCount);
            Assert.Equal(new[] { "New laptop", "Mail down" }, Column(result, "Subject"));
            // Owner holds the display names of U1 and U2, not their ids.
            Assert.Equal(new[] { "Doe", "Roe" }, Column(result, "Owner"));

            // a request naming columns reads those (with the ID and system columns)
            var named = Service.GetData(new DataQueryRequestInfo { DataQueryId = Q1, Columns = new[] { "Subject" }, OrderBy = new Order[0] });
            // Only the named column is read, plus Sys-ObjectId, so Cost is absent.
            Assert.False(named.Data.Columns.Contains("Cost"));
            Assert.True(named.Data.Columns.Contains("Subject") && named.Data.Columns.Contains("Sys-ObjectId"));
        }

        [Fact]
        public void GetDataCount_SearchesTheKeywordColumns()
        {
            // MAIL in upper case still matches Mail down and nothing else, giving 1.
            Assert.Equal(1, Service.GetDataCount(Q1, new DataQueryRequest { search = "MAIL" }));
        }

        [Fact]
        public void GetData_LeavesHiddenColumnsOut()
        {
            // Adds a column Internal over the Cost expression, with the Hidden display type.
            Db.ExecuteQuery("INSERT INTO PDRDataQueryClassColumn (ID, [Expression-ObjectID], Name, Expression, Title, Position, DisplayType) VALUES (@id, @q, 'Internal', 'Cost', 'Internal', 60, @type)",
                ("@id", Guid.NewGuid()), ("@q", Q1), ("@type", (int)DataQueryColumnDisplayType.Hidden));

            var data = Service.GetData(Q1, new DataQueryRequest()).Data;
            // Cost stays through its own column, while the hidden Internal column is left out.
            Assert.True(data.Columns.Contains("Cost"));
            Assert.False(data.Columns.Contains("Internal"));
        }

        [Fact]
        public void GetGroupData_CountsTheRowsOfEachValue()
        {
            // Priorities 1, 2, 2 and 3 give the groups 1:1, 2:2 and 3:1, in ascending order.
            var groups = Service.GetGroupData(Q1, new GroupingRequestInfo { GroupByColumns = "Priority" });

            Assert.Equal(new[] { "1:1", "2:2", "3:1" }, groups.Select(g => g.DisplayString + ":" + g.Count).ToArray());
        }

        [Fact]
        public void GetDataAggregations_ComputesEachFunctionOverTheMatchingRows()
        {
            // sum(Cost) is 10.5 + 20 + 700 = 730.5, since VPN slow has no cost; count with no
            // column counts all 4 rows; max(Priority) is 3.
            var values = Service.GetDataAggregations(new DataQueryRequestInfo { DataQueryId = Q1 },
                new[] { new AggregationOptions("sum", "Cost"), new AggregationOptions("count", null), new AggregationOptions("max", "Priority") });

            Assert.Equal(new[] { 730.5, 4, 3 }, values);
            // An unknown function name such as median throws.
            Assert.Throws<PandoraException>(() => Service.GetDataAggregations(new DataQueryRequestInfo { DataQueryId = Q1 }, new[] { new AggregationOptions("median", "Cost") }));
        }

        [Fact]
        public void GetDataAggregations_WithAGroupColumnCountsEachValueOnce()
        {
            // Counting Priority while grouping by Priority counts the distinct values 1, 2 and 3,
            // giving 3.
            var values = Service.GetDataAggregations(new DataQueryRequestInfo { DataQueryId = Q1 }, new[] { new AggregationOptions("count", "Priority") }, "Priority");

            Assert.Equal(new[] { 3d }, values);
        }

        [Fact]
        public void GetGlobalSearchData_CountsTheMatchesOfEachListAndLoadsTheFirst()
        {
            // Closed = 0 drops New laptop; of the open tickets, Mail down and VPN slow contain o,
            // so both the count and the loaded rows are 2.
            var search = new GlobalSearchRequestInfo
            {
                Keyword = "o",
                PageSize = 10,
                ObjectsForSearch = new[] { new GlobalSearchParameters { DataQueryId = Q1, ContentWidgetList = new ContentWidgetList { FilterExpression = "Closed = 0" } } }
            };

            var result = Service.GetGlobalSearchData(search, null).Single();

            Assert.Equal(2, result.Count);
            Assert.Equal(2, result.Data.Cast<object>().Count());
            Assert.Equal("Tickets", result.DataQuery.Name);
        }

        [Fact]
        public void CustomFilters_BecomeConditionsOnTheColumns()
        {
            // The Or group matches Priority >= 3 (VPN slow) or a Subject starting with print
            // (Printer jam), so the lower-case prefix still matches Printer.
            var filter = new QueryFilterGroup
            {
                LogicalOperator = QueryFilterLogicalOperator.Or,
                Conditions = new[]
                {
                    new QueryFilterCondition { Property = "Priority", Operator = QueryFilterOperator.GreaterThanOrEquals, Value = new[] { "3" } },
                    new QueryFilterCondition { Property = "Subject", Operator = QueryFilterOperator.StartsWith, Value = new[] { "print" } }
                }
            };

            Assert.Equal(new[] { "Printer jam", "VPN slow" }, Column(Service.GetData(Q1, new DataQueryRequest { orderBy = "Subject" }, Guid.Empty, filter), "Subject"));

            // A condition on a property the query does not have throws.
            filter.Conditions[0].Property = "Missing";
            Assert.Throws<PandoraException>(() => Service.GetData(Q1, new DataQueryRequest(), Guid.Empty, filter));
        }

        [Fact]
        public void StoredFilters_NarrowTheRowsOfTheQueryTheyAreNamedFor()
        {
            var cheap = new QueryFilterGroup
            {
                LogicalOperator = QueryFilterLogicalOperator.And,
                Conditions = new[] { new QueryFilterCondition { Property = "Cost", Operator = QueryFilterOperator.LowerThan, Value = new[] { "100" } } }
            };
            // The stored filter keeps rows with Cost below 100: Printer jam at 10.5 and Mail down
            // at 20, giving 2, and VPN slow without a cost is not counted; the request passes the
            // filter by its id as a string.
            var id = Container.Get<IDataQueryFilterService>().CreateFilter(new DataQueryFilterCreate { Title = "Cheap", DataQuery = Q1, DatasetView = Guid.NewGuid(), QueryFilter = cheap.ToJson() });

            Assert.Equal(2, Service.GetDataCount(Q1, new DataQueryRequest { filters = id.ToString() }));
        }

        [Fact]
        public void QuickFilters_FlagTheRowsTheyMatch()
        {
            var red = Guid.NewGuid();
            var result = Service.GetData(Q1, new DataQueryRequest { orderBy = "Subject" });
            // Sys-Flags is removed so that ApplyQuickFiltersFlag has to add the column itself.
            result.Data.Columns.Remove("Sys-Flags");
            var request = new DataQueryRequestInfoEx
            {
                RedFilter = red,
                QueryColumns = new[] { new QueryColumn { Key = "Subject", Expression = "Subject", Type = Valnonex.Services.Description.Contracts.ColumnType.String } }
            };
            // The filters are keyed by the same red id the request names.
            var filters = new Dictionary<Guid, QueryFilterGroup[]>
            {
                [red] = new[] { new QueryFilterGroup { Conditions = new[] { new QueryFilterCondition { Property = "Subject", Operator = QueryFilterOperator.Contains, Value = new[] { "o" } } } } }
            };

            ((DataQueryService)Service).ApplyQuickFiltersFlag("DQTicketClassBase", request, result, filters);

            // Mail down, New laptop, Printer jam, VPN slow
            Assert.Equal(new[] { "1", "1", "", "1" }, Column(result, "Sys-Flags"));
        }

        [Fact]
        public void SqlDataQuery_RunsTheStoredSqlWithTheFilterTemplate()
        {
            // Q2 yields 3 rows without a template.
            Assert.Equal(3, Service.GetData(Q2, new DataQueryRequest()).TotalCount);

            var parameters = new QueryFilterGroup { Parameters = new[] { new QueryFilterParameter { Name = "min", Value = 2 } } };
            // Priority >= @min with min = 2 keeps Mail down (2) and VPN slow (3) among the rows of
            // Q2.
            var result = Service.GetData(Q2, new DataQueryRequest(), Guid.Empty, parameters, "Priority >= @min AND Subject <> 'x'");

            Assert.Equal(new[] { "Mail down", "VPN slow" }, Column(result, "Subject").OrderBy(s => s).ToArray());

            // a list parameter stands for its items
            var list = new QueryFilterGroup { Parameters = new[] { new QueryFilterParameter { Name = "names", Value = new[] { "Printer jam", "VPN slow" } } } };
            // Both names match rows of Q2, giving 2.
            Assert.Equal(2, Service.GetData(Q2, new DataQueryRequest(), Guid.Empty, list, "Subject IN (@names)").TotalCount);
        }

        [Fact]
        public void SqlDataQuery_RefusesTemplatesWithOtherStatementsOrNames()
        {
            // A second statement after the condition, a condition on Closed, and a subquery each
            // make the call throw.
            Assert.Throws<PandoraException>(() => Service.GetData(Q2, new DataQueryRequest(), Guid.Empty, null, "Priority > 1; DELETE FROM DQTicketClassBase"));
            Assert.Throws<PandoraException>(() => Service.GetData(Q2, new DataQueryRequest(), Guid.Empty, null, "Closed = 1"));
            Assert.Throws<PandoraException>(() => Service.GetData(Q2, new DataQueryRequest(), Guid.Empty, null, "Priority IN (SELECT 1)"));
        }

        [Fact]
        public void GetDataForRelation_ReadsTheRelatedRowsWithoutTheRemovedOnes()
        {
            // Reads the Owner relation of the ticket fragment, which yields Doe.
            var relation = new DataQueryRelationInfo { EntityClassName = "DQTicketClassBase", RelationName = "Owner", FragmentId = Id("1d11", 1) };

            Assert.Equal(new[] { "Doe" }, Column(Service.GetDataForRelation(relation), "DisplayString"));

            // Listing that related object as removed leaves no rows.
            relation.RemovedRelations = Id("8f41", 1).ToString();
            Assert.Equal(0, Service.GetDataForRelation(relation).Data.Rows.Count);
        }

        [Fact]
        public void GetDataCountForRelation_CountsTheRowsTheRelationReads()
        {
            var relation = new DataQueryRelationInfo { EntityClassName = "DQTicketClassBase", RelationName = "Owner", FragmentId = Id("1d11", 1) };
            // The count agrees with the read: 1 at first, and equal to the row count again after
            // an object is added.
            Assert.Equal(1, Service.GetDataCountForRelation(relation));

            relation.AddedRelations = Id("8f41", 2).ToString();
            Assert.Equal(Service.GetDataForRelation(relation).Data.Rows.Count, Service.GetDataCountForRelation(relation));
        }

        [Fact]
        public void SqlDataQuery_CachedResultsFollowTheRequestedOrder()
        {
            // Turns on caching for Q2 with an interval of 5.
            Db.ExecuteQuery("UPDATE PDRDataQueryClassBase SET AllowCache = 1, CacheInterval = 5 WHERE [Expression-ObjectID] = @q", ("@q", Q2));

            // Open subjects are Mail down, Printer jam and VPN slow, so ascending order starts
            // with Mail down and descending with VPN slow; the second call must not reuse the
            // first call's order.
            Assert.Equal("Mail down", Column(Service.GetData(Q2, new DataQueryRequest { orderBy = "Subject" }), "Subject")[0]);
            Assert.Equal("VPN slow", Column(Service.GetData(Q2, new DataQueryRequest { orderBy = "Subject desc" }), "Subject")[0]);
        }

        [Fact]
        public void Create_MakesADataDefinitionWithAColumnPerAttribute()
        {
            // Creates a data definition for DQTicketClassBase, then reads its column names from Db
            // in Position order.
            var created = Service.Create("All tickets", "DQTicketClassBase");

            var columns = Db.ExecuteQuery("SELECT Name FROM PDRDataQueryClassColumn WHERE [Expression-ObjectID] = @id ORDER BY Position", ("@id", created.ObjectId));
            Assert.Contains("Subject", columns.Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]));
            Assert.Contains("Owner", columns.Rows.Cast<System.Data.DataRow>().Select(r => (string)r[0]));
        }

        /// <summary>
        /// Saves a new SQL data query through the generic record repository, so the checks run on
        /// Add; a failure propagates as the exception the tests assert.
        /// </summary>
        private DataQueryRecord NewSqlQuery(string sql)
        {
            var repository = Container.Get<IGenericRecordRepositoryProvider>().GetRepository<DataQueryRecord>("PDRDataQueryType");
            var record = repository.GetNewRecord();
            record.DataQueryBase.Name = "Closed tickets";
            record.DataQueryBase.ImplementationType = "q";
            record.DataQueryBase.SqlQuery = sql;
            repository.Add(record);
            return record;
        }

        [Fact]
        public void SavingASqlDataQuery_ValidatesTheSqlOnTheServer()
        {
            // A valid SELECT is saved, leaving one record named Closed tickets.
            NewSqlQuery("SELECT Subject FROM DQTicketClassBase WHERE Closed = 1");
            Assert.Equal(1, Db.GetRecordCount("PDRDataQueryClassBase", "Name = 'Closed tickets'"));

            // A missing table fails, and its name appears in the message.
            var missing = Assert.Throws<PandoraException>(() => NewSqlQuery("SELECT Subject FROM NoSuchTable"));
            Assert.Contains("NoSuchTable", missing.Message);
            Assert.Throws<PandoraException>(() => NewSqlQuery("DELETE FROM DQTicketClassBase"));
        }

        [Fact]
        public void SavingASqlDataQuery_ValidatesWithoutKeepingChanges()
        {
            // Saving this statement must not change the ticket with that id, so Printer jam is
            // still found once.
            NewSqlQuery("REPLACE INTO DQTicketClassBase (ID, Subject) VALUES ('07000000-0000-4000-1d11-000000000001', 'Renamed')");
            Assert.Equal(1, Db.GetRecordCount("DQTicketClassBase", "Subject = 'Printer jam'"));
        }

        /// <summary>
        /// Supplies a new AutoMapper adapter on every Create call.
        /// </summary>
        private sealed class Adapters : Valnonex.Common.DomainModel.ITypeAdapterFactory
        {
            public Valnonex.Common.DomainModel.ITypeAdapter Create() => new Valnonex.Common.DomainModel.Adapter.AutomapperTypeAdapter();
        }

        /// <summary>
        /// A fixed admin profile for U1 named Doe, with no roles and with development and
        /// customization modes off.
        /// </summary>
        private sealed class Profile : IPandoraUserProfile
        {
            public Guid UserId => U1;
            public bool IsAdmin => true;
            public string[] Roles => new string[0];
            public Guid OrgUnit => Guid.Empty;
            public Guid Location => Guid.Empty;
            public Guid ParticipantId => U1;
            public string ParticipantName => "Doe";
            public bool IsDevelopmentMode => false;
            public bool IsM42User => false;
            public bool IsCustomizationMode => false;
            /// <summary>
            /// Ignores userId and always returns U1 with EUR, which is where the preferred currency
            /// comes from.
            /// </summary>
            public UserInfo GetInteractiveUserInfo(Guid userId = default(Guid)) => new UserInfo { Id = U1, Currency = "EUR" };
            public void SaveInteractiveUserInfo(UserInfo info) { }
            public CalendarEntryInfo[] GetCalendarEntries(DateTime? dateFrom, DateTime? dateTo) => new CalendarEntryInfo[0];
            public bool IsNewLook() => true;
        }
    }
}
