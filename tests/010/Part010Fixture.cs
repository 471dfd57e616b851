using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.Hosting;
using Valnonex.ServiceManager.BizLogic.Services;

namespace Valnonex.Tests.Part010
{
    /// <summary>
    /// Starts the platform as the Host does, with the seed SQL of tests/010, workspaces on, and the cloud
    /// classification service stand-in at 127.0.0.1:18925 (the classification feature switched on).
    /// </summary>
    public abstract class Part010Fixture
    {
        protected static readonly Guid Profile = new Guid("10000000-0000-4000-8e02-000000000001");
        protected static readonly Guid Incident = new Guid("10000000-0000-4000-8e10-000000000001");
        protected static readonly Guid Problem1 = new Guid("10000000-0000-4000-8e11-000000000001");
        protected static readonly Guid Problem2 = new Guid("10000000-0000-4000-8e11-000000000002");
        protected static readonly Guid Announcement = new Guid("10000000-0000-4000-8e21-000000000001");
        protected static readonly Guid WorkspaceIt = new Guid("10000000-0000-4000-8f23-000000000001");
        protected static readonly Guid Category = new Guid("10000000-0000-4000-8f22-000000000001");
        protected static readonly Guid Role = new Guid("10000000-0000-4000-8f20-000000000001");
        protected static readonly Guid User = new Guid("06000000-0000-4000-8f01-000000000001");

        protected Part010Fixture(IDictionary<string, string> extraSettings = null)
        {
            BasePath = Path.Combine(Path.GetTempPath(), "h010-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(BasePath);
            var settings = new Dictionary<string, string>
            {
                ["ApplicationBasePath"] = BasePath,
                ["SeedSql"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "010", "seed.sql"),
                ["EnableWorkspaces"] = "true",
                ["AuroraUrl"] = "http://127.0.0.1:18925/",
                ["AuroraFeatures"] = "e902b525-7c02-44db-88dc-285aa7114130",
                ["Valnonex.Aurora.Api.Host"] = "127.0.0.1:18925",
                ["SpsUserName"] = "Doe",
                ["SpsUserFragmentID"] = User.ToString(),
            };
            foreach (var pair in extraSettings ?? new Dictionary<string, string>()) settings[pair.Key] = pair.Value;
            // the modules as the Host loads them: the configurable UI (007) and the licence manager (005, culture configuration) the services take
            Container = Stubs.PlatformBootstrap.Start(settings, new[] { typeof(JournalService).Assembly,
                System.Reflection.Assembly.Load("Valnonex.Pandora.BizLogic"), System.Reflection.Assembly.Load("Valnonex.LicenseManager.BizLogic") });
            talnerex.SPS.Utility.GlobalConfiguration.GlobalConfigurationProvider.Instance.ReloadSettings();
        }

        protected string BasePath { get; }

        protected DependencyContainer Container { get; }

        /// <summary>The service as the Host's call builds it (the container activates it).</summary>
        protected T Service<T>() => (T)Container.Get(typeof(T));

        protected static object Scalar(string sql) => Stubs.Data.SqlDb.Scalar(sql, null);
    }
}
