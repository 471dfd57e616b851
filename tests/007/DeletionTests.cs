/*
 * Tests deleting data queries through the object deletion manager, in two steps. The evaluation
 * step lists the objects a delete would take along and returns an operation hash. The run step
 * takes that hash and removes the query and those objects. If the affected set changes between the
 * two steps, the run throws and leaves the data in place. Deleting the default query of a class
 * makes another query of that class the default.
 */
extern alias p007;
using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.Contracts.DataQuery;
using Valnonex.Pandora.Contracts.DeleteEntity;
using p007::Valnonex.Pandora.Persistence.Contracts;
using Valnonex.Persistence.Contracts;
using Xunit;

namespace Valnonex.Tests.Part007
{
    /// <summary>
    /// Deletes through the object deletion manager and the delete behaviours: data query Q (9a0a-...1) that list L1 uses,
    /// the default data query Q1 "Tickets" of the tickets' class (block "-- 007 data queries").
    /// </summary>
    public class DeletionTests : Part007Fixture
    {
        /// <summary>
        /// Each is built with the fixture's Id helper, so it matches a seeded row; for example,
        /// Id("9a0a", 1) gives 07000000-0000-4000-9a0a-000000000001.
        /// </summary>
        private static readonly Guid Q = Id("9a0a", 1), L1 = Id("9a02", 4), Q1 = Id("1d20", 1);

        // the delete notifies the signed-in user's sessions
        public DeletionTests() => Container.RegisterInstance<Valnonex.Pandora.Contracts.IPandoraUserProfile>(new User { UserId = U1 });

        /// <summary>
        /// Resolved from the container on every access rather than held in a field.
        /// </summary>
        private IObjectDeletionManager Manager => Container.Get<IObjectDeletionManager>();

        private long Count(string sql, Guid id) => Convert.ToInt64(Db.ExecuteQuery(sql, ("@id", id)).Rows[0][0]);

        [Fact]
        public void DeletingADataQuery_TakesTheListOverItAndTheListsFilterAlong()
        {
            // The returned Guid is the new filter's ID, which the evaluation and the final check
            // below expect.
            Guid filter = Container.Get<IDataQueryFilterRepository>().AddFilter(new DataQueryFilterFull { Title = "Cheap", DataQuery = Q, DatasetView = L1, QueryFilter = "{}" }, true);
            // Keys are object IDs and values are the type name under which the manager looks each
            // object up.
            var references = new Dictionary<Guid, string> { [Q] = "PDRDataQueryType" };

            var evaluation = Manager.EvaluateDeleteObjects(new EvaluateDeleteObjectsRequest { ObjectReferences = references });
            // Both sides are sorted, so the order in which the manager reports related objects
            // does not matter, but the flattened set must be exactly the list and the filter.
            Assert.Equal(new[] { L1, filter }.OrderBy(id => id), evaluation.RelatedObjects.SelectMany(r => r.ObjectIds).OrderBy(id => id));

            // The hash from the evaluation ties this run to the set that was just evaluated.
            Manager.RunDeleteOperationAsync(new DeleteEntityObjectsRequest { ObjectReferences = references, OperationHash = evaluation.OperationHash });

            // Each count must be zero: the query, the list over it and the list's filter are all
            // removed.
            Assert.Equal(0, Count("SELECT COUNT(*) FROM PDRDataQueryClassBase WHERE [Expression-ObjectID] = @id", Q));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM PDRContentWidgetClassList WHERE [Expression-ObjectID] = @id", L1));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM PDRDataQueryFilterType WHERE ID = @id", filter));
        }

        [Fact]
        public void DeletingADataQuery_IsRefusedWhenItsAffectedSetChangedAfterTheEvaluation()
        {
            // the first filter's ID has a negative hash code, as about half of all new IDs do
            var filters = Container.Get<IDataQueryFilterRepository>();
            filters.AddFilter(new DataQueryFilterFull { Id = new Guid("07000000-0000-4000-9a0b-800000000081"), Title = "Open", DataQuery = Q, DatasetView = L1, QueryFilter = "{}" }, true);
            var references = new Dictionary<Guid, string> { [Q] = "PDRDataQueryType" };
            var evaluation = Manager.EvaluateDeleteObjects(new EvaluateDeleteObjectsRequest { ObjectReferences = references });
            // This second filter is added after the evaluation, so the affected set no longer
            // matches the stored hash.
            filters.AddFilter(new DataQueryFilterFull { Title = "Cheap", DataQuery = Q, DatasetView = L1, QueryFilter = "{}" }, true);

            // The refused run must leave the query in place, as the count of one below checks.
            Assert.Throws<InvalidOperationException>(() => Manager.RunDeleteOperationAsync(new DeleteEntityObjectsRequest { ObjectReferences = references, OperationHash = evaluation.OperationHash }));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM PDRDataQueryClassBase WHERE [Expression-ObjectID] = @id", Q));
        }

        [Fact]
        public void DeletingTheDefaultDataQuery_MakesAnotherQueryOfItsClassTheDefault()
        {
            // a second data definition of the tickets' class, not the default
            Guid other = Id("1d20", 3);
            // Writes both the type row and the class-base row, using the same GUID for ID and
            // Expression-ObjectID, with IsDefault 0.
            Db.ExecuteQuery("INSERT INTO PDRDataQueryType (ID) VALUES (@id); INSERT INTO PDRDataQueryClassBase (ID, [Expression-ObjectID], Name, SchemaClassName, IsDefault, ImplementationType) " +
                "VALUES (@id, @id, 'Tickets by cost', 'DQTicketClassBase', 0, 'd')", ("@id", other));
            var queries = Container.Get<IGenericRecordRepositoryProvider>().GetRepository<DataQueryRecord>("PDRDataQueryType");

            // No OperationHash is given and no evaluation precedes this run; the test still
            // expects Q1 to be deleted.
            Manager.RunDeleteOperationAsync(new DeleteEntityObjectsRequest { ObjectReferences = new Dictionary<Guid, string> { [Q1] = "PDRDataQueryType" } });

            Assert.Null(queries.Get(Q1));
            Assert.True(queries.Get(other).DataQueryBase.IsDefault);
        }
    }
}
