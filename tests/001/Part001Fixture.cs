using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Valnonex.Hosting;
using Valnonex.ServiceRepository.BizLogic.Services;
using Xunit;

namespace Valnonex.Tests.Part001
{
    /// <summary>
    /// Starts the platform as the Host does with the seed of tests/001: category K1 (by its row id), workflows W1
    /// (1.0 released, 1.1 current) and W2 (never released, hidden), activity B1 in assembly A1,
    /// process instance P1 of W1 (suspended), signed-in user U1, in a new temporary application folder
    /// (the start makes the server's folders there and moves into its "bin"; blob storage: blob).
    /// </summary>
    public abstract class Part001Fixture
    {
        protected static readonly Guid K1 = Id("8b01", 1), W1 = Id("8b00", 0x11), W2 = Id("8b00", 0x12), B1 = Id("8b00", 0x21), P1 = Id("8b00", 0x41);
        protected static readonly Guid W1V10 = Id("8b05", 0x111), W1V11 = Id("8b05", 0x112), W2V10 = Id("8b05", 0x121), A1 = Id("8b31", 1);
        protected static readonly Guid P1Instance = Id("8e01", 1);
        protected static readonly Guid U1 = new Guid("06000000-0000-4000-8f01-000000000001");

        protected Part001Fixture()
        {
            AppFolder = Path.Combine(Path.GetTempPath(), "h001-" + Guid.NewGuid().ToString("N"));
            Container = Stubs.PlatformBootstrap.Start(new Dictionary<string, string>
            {
                ["ApplicationBasePath"] = AppFolder,
                ["SeedSql"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "001", "seed.sql"),
                ["BlobFolder"] = Path.Combine(AppFolder, "blob"),
                ["SpsUserName"] = "Doe",
                ["SpsUserObjectID"] = "06000000-0000-4000-8f00-000000000001",
                ["SpsUserFragmentID"] = U1.ToString(),
            }, new[] { System.Reflection.Assembly.Load("Valnonex.Pandora.BizLogic"), typeof(XamlComponentService).Assembly, System.Reflection.Assembly.Load("Valnonex.LicenseManager.BizLogic") });
            // the global configuration is process-wide: read it from this start's settings
            talnerex.SPS.Utility.GlobalConfiguration.GlobalConfigurationProvider.Instance.ReloadSettings();
        }

        protected DependencyContainer Container { get; }

        protected string AppFolder { get; }

        protected T Get<T>() => Container.Get<T>();

        protected static Guid Id(string group, int n) => new Guid($"01000000-0000-4000-{group}-{n:x12}");

        protected static DataTable Sql(string sql, Guid id) => Stubs.Data.SqlDb.Query(sql, new Dictionary<string, object> { { "@id", id } });

        /// <summary>A query result's single value.</summary>
        protected static object Value(string sql, Guid id) => Sql(sql, id).Rows[0][0];

        /// <summary>WF4 (System.Activities) has no runtime on Mono: a job that loads a workflow stops there.</summary>
        protected static void AssertStoppedAtWf4(Exception ex)
        {
            Assert.NotNull(ex);
            Assert.True(ex is TypeLoadException || ex is FileNotFoundException || ex.InnerException is TypeLoadException || ex.InnerException is FileNotFoundException,
                ex.GetType() + ": " + ex.Message);
            Assert.True(ex.ToString().Contains("System.Activities") || ex.ToString().Contains("DynamicActivity"), ex.ToString());
        }
    }
}
