using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Newtonsoft.Json.Linq;
using Valnonex.MobileManagement.BizLogic;
using Xunit;

namespace Valnonex.Tests.Part006
{
    /// <summary>
    /// Starts the platform as the Host does, with the seed SQL of tests/006 (devices D1..D6, MDM locations
    /// L1 (AirWatch 5.17) and L2 (6.1), configuration groups G1..G3, users U1/U2, bookings K1..K4, tasks T1/T2)
    /// and the Host's signed-in user U1.
    /// </summary>
    public abstract class Part006Fixture
    {
        protected static readonly Guid D1 = Id("8d00", 1), D2 = Id("8d00", 2), D3 = Id("8d00", 3), D4 = Id("8d00", 4), D5 = Id("8d00", 5), D6 = Id("8d00", 6);
        protected static readonly Guid L1 = Id("8b01", 1), L2 = Id("8b01", 2);
        protected static readonly Guid G1 = Id("8c10", 1), G2 = Id("8c10", 2), G3 = Id("8c10", 3);
        protected static readonly Guid U1 = Id("8f01", 1), U2 = Id("8f01", 2);
        protected static readonly Guid MobileTypeId = new Guid("6fde3427-ec80-4436-8553-11ecbdb0ab43");

        protected Part006Fixture()
        {
            string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "006", "seed.sql");
            var container = Stubs.PlatformBootstrap.Start(new Dictionary<string, string>
            {
                ["ApplicationBasePath"] = Path.Combine(Path.GetTempPath(), "h006-" + Guid.NewGuid().ToString("N")),
                ["SeedSql"] = seed,
                ["SpsUserName"] = "Doe",
                ["SpsUserObjectID"] = Id("8f00", 1).ToString(),
                ["SpsUserFragmentID"] = U1.ToString(),
            }, new[] { typeof(MobileService).Assembly });
            Service = container.Get<IMobileService>();
        }

        protected IMobileService Service { get; }

        protected static Guid Id(string group, int n) => new Guid($"06000000-0000-4000-{group}-{n:x12}");

        protected static DataTable Sql(string sql, Guid id) => Stubs.Data.SqlDb.Query(sql, new Dictionary<string, object> { { "@id", id } });

        /// <summary>The journal entries of an object: (Action, Creator, Parameters), oldest first.</summary>
        protected static List<(int Action, Guid Creator, JObject Parameters)> Journal(Guid objectId)
        {
            var result = new List<(int, Guid, JObject)>();
            if (!Stubs.Data.SqlDb.TableExists("JournalEntry")) return result;
            foreach (DataRow row in Sql("SELECT Action, Creator, Parameters FROM JournalEntry WHERE ObjectID = @id ORDER BY CreatedDate", objectId).Rows)
                result.Add((Convert.ToInt32(row[0]), (Guid)row[1], JObject.Parse((string)row[2])));
            return result;
        }

        protected static DataRow LocationRow(Guid locationId) => Sql("SELECT * FROM SPSConnectorClassMDMLocation WHERE ID = @id", locationId).Rows[0];

        /// <summary>
        /// The AirWatch binding (WSHttpBinding, message security with a client certificate from the
        /// LocalMachine store, MTOM) does not run under Mono: the job stops where the proxy is set up or called.
        /// </summary>
        protected static void AssertStoppedAtProxy(Exception ex, string serviceClass)
        {
            Assert.True(ex is System.Security.Cryptography.CryptographicException || ex is InvalidOperationException || ex.GetType().Namespace == "System.ServiceModel",
                ex.GetType() + ": " + ex.Message);
            Assert.Contains(serviceClass, ex.StackTrace);
        }
    }
}
