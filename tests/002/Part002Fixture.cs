/*
 * Base class for the part 002 tests. Each instance creates a new temporary folder and starts the
 * platform there with the 002 seed and the assembly that contains CascadingDeletion. It exposes
 * the seeded type and object ids, the storage connection string, and two SQL counting helpers.
 * xUnit builds a new instance for each test, so every test starts from a fresh seed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Stubs.Data;
using Valnonex.CUSTCascDel.Core;

namespace Valnonex.Tests.Part002
{
    /// <summary>Starts the platform as the Host does, with the seed SQL of tests/002 (rules R1-R3, customers C1/C2, contracts, invoices).</summary>
    public abstract class Part002Fixture
    {
        /// <summary>
        /// Ids of the seeded customer, contract and invoice types.
        /// </summary>
        protected static readonly Guid CustomerType = new Guid("02000000-0000-4000-8b00-000000000011");
        protected static readonly Guid ContractType = new Guid("02000000-0000-4000-8b00-000000000012");
        protected static readonly Guid InvoiceType = new Guid("02000000-0000-4000-8b00-000000000013");
        /// <summary>
        /// Ids of seeded objects: customers C1 and C2, contracts K1, K3 and K4, and entry L1.
        /// </summary>
        protected static readonly Guid C1 = new Guid("02000000-0000-4000-8e00-000000000001");
        protected static readonly Guid C2 = new Guid("02000000-0000-4000-8e00-000000000002");
        protected static readonly Guid K1 = new Guid("02000000-0000-4000-8e01-000000000001");
        protected static readonly Guid K3 = new Guid("02000000-0000-4000-8e01-000000000003");
        protected static readonly Guid K4 = new Guid("02000000-0000-4000-8e01-000000000004");
        protected static readonly Guid L1 = new Guid("02000000-0000-4000-8e03-000000000001");

        /// <summary>The production connection the storage use is switched on with (its files go through the local storage service).</summary>
        protected const string Connection = "Data Source=127.0.0.1;Initial Catalog=Production;Integrated Security=True;Connect Timeout=2";

        protected Part002Fixture()
        {
            BasePath = Path.Combine(Path.GetTempPath(), "h002-" + Guid.NewGuid().ToString("N"));
            // The folder is created before the start because it is passed as ApplicationBasePath.
            Directory.CreateDirectory(BasePath);
            string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "002", "seed.sql");
            Stubs.PlatformBootstrap.Start(new Dictionary<string, string> { ["ApplicationBasePath"] = BasePath, ["SeedSql"] = seed },
                new[] { typeof(CascadingDeletion).Assembly });
        }

        protected string BasePath { get; }

        /// <summary>
        /// The table and where texts are joined into the SQL as they are given. For example,
        /// Count("T") runs SELECT COUNT(*) FROM T WHERE 1.
        /// </summary>
        protected static int Count(string table, string where = "1")
            => Convert.ToInt32(SqlDb.Scalar("SELECT COUNT(*) FROM " + table + " WHERE " + where, null));

        protected static bool Exists(string table, Guid id)
            => Convert.ToInt32(SqlDb.Scalar("SELECT COUNT(*) FROM " + table + " WHERE ID = @id", new Dictionary<string, object> { { "@id", id } })) > 0;
    }
}
