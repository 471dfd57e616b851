/*
 * Tests ObjectService reading, changing, saving and deleting workspace objects as data sets over
 * the generic record repositories. It also tests that writing a fragment row with a null text
 * stores a database null. A signed-in user is registered first because saves run entity behaviours
 * that read it.
 */
extern alias p007;
using System;
using System.Data;
using Valnonex.Common;
using p007::Valnonex.Pandora.BizLogic.Generic;
using Valnonex.Pandora.Contracts.Generic;
using p007::Valnonex.Pandora.Persistence;
using Valnonex.Persistence.Contracts;
using Xunit;

namespace Valnonex.Tests.Part007
{
    public class ObjectServiceTests : Part007Fixture
    {
        /// <summary>
        /// The type name addresses the object, and the class-base table name indexes its main table
        /// inside the returned data set.
        /// </summary>
        private const string Workspace = "ESMWorkspaceType", Main = "ESMWorkspaceClassBase";

        // saves run the type's entity behaviours, which read the signed-in user
        public ObjectServiceTests() => Container.RegisterInstance<Valnonex.Pandora.Contracts.IPandoraUserProfile>(new User { UserId = U1 });

        /// <summary>
        /// A new service is built per access over the container's schema service and record
        /// repositories, with null as the last argument.
        /// </summary>
        private ObjectService Service => new ObjectService(new TraceLogger(), Container.Get<ISchemaService>(), new GenericObjectRepository(Container.Get<IGenericRecordRepositoryProvider>()), null);

        [Fact]
        public void ObjectIsReadChangedAndSavedAsADataSet()
        {
            var data = Service.Get(Workspace, WS1, false);
            Assert.Equal("Service desk", data.DataSet.Tables[Main].Rows[0]["Title"]);

            data.DataSet.Tables[Main].Rows[0]["Title"] = "Front desk";
            // Update uses the Id on the data, so it is set explicitly before saving.
            data.Id = WS1;
            Service.Update(Workspace, data, false);

            Assert.Equal("Front desk", Service.Get(Workspace, WS1, false).DataSet.Tables[Main].Rows[0]["Title"]);
        }

        [Fact]
        public void UnknownObjectsAreAbsentAndCannotBeChangedOrDeleted()
        {
            var unknown = Guid.NewGuid();
            // An unknown ID reads as null, but updating or deleting it throws ArgumentException,
            // as does reading any object of an unknown type name.
            Assert.Null(Service.Get(Workspace, unknown, false));
            var data = Service.Get(Workspace, WS1, false);
            data.Id = unknown;
            Assert.Throws<ArgumentException>(() => Service.Update(Workspace, data, false));
            Assert.Throws<ArgumentException>(() => Service.Delete(Workspace, unknown));
            Assert.Throws<ArgumentException>(() => Service.Get("NoSuchType", WS1, false));
        }

        [Fact]
        public void FragmentTextSetToNullIsStoredAsNull()
        {
            var row = new DataTable();
            row.Columns.Add("ID", typeof(string));
            row.Columns.Add("Title", typeof(object));
            // The ID is the class-base row's own key (group 8f31), not the object ID WS1 (group
            // 8f30); the check below finds the row through its Expression-ObjectID.
            row.Rows.Add("07000000-0000-4000-8f31-000000000001", DBNull.Value);

            Container.Get<IFragmentService>().Update(Main, new JsonDataRow(row.Rows[0]));

            Assert.Equal(DBNull.Value, Db.ExecuteQuery("SELECT Title FROM ESMWorkspaceClassBase WHERE [Expression-ObjectID] = @id", ("@id", WS1)).Rows[0][0]);
        }

        [Fact]
        public void DeletedObjectIsGone()
        {
            // After the delete, reading WS2 must return null, just like any unknown ID.
            Service.Delete(Workspace, WS2);
            Assert.Null(Service.Get(Workspace, WS2, false));
        }
    }
}
