/*
 * Base class for the tests in this folder: each test instance starts the platform with the seed
 * SQL, a fresh temporary base path and server URL settings, and replaces the solution builder's
 * change observers with an empty set. It then takes the distribution server object matching the
 * configured host and port and empties all its collections, so every test's counts and logs start
 * from zero. Helpers read a stored group and put two computers and two software packages on the
 * server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Stubs.Servers;
using Valnonex.Pandora.Contracts.ConfigurationProject;
using Valnonex.Hosting;
using Valnonex.UEMConsole.BizLogic.Services.ServiceStore;
using Valnonex.UEMConsole.Domain.Models;

namespace Valnonex.Tests.Part013
{
    /// <summary>
    /// Starts the platform as the Host does, with the seed SQL of tests/013 and the distribution
    /// server stand-in at 127.0.0.1:18923 (its address is the settings row of the seed).
    /// </summary>
    public abstract class Part013Fixture
    {
        /// <summary>
        /// Fixed ids of seeded rows; the tests use G ids as assignment groups, D ids as devices and
        /// S ids as software packages.
        /// </summary>
        protected static readonly Guid G1 = new Guid("13000000-0000-4000-9b00-000000000001");
        protected static readonly Guid G2 = new Guid("13000000-0000-4000-9b00-000000000002");
        protected static readonly Guid D1 = new Guid("13000000-0000-4000-9d00-000000000001");
        protected static readonly Guid D3 = new Guid("13000000-0000-4000-9d00-000000000003");
        protected static readonly Guid S1 = new Guid("13000000-0000-4000-9a00-000000000001");
        protected static readonly Guid S2 = new Guid("13000000-0000-4000-9a00-000000000002");

        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test.
        /// </summary>
        protected Part013Fixture()
        {
            // A unique directory per instance keeps tests from sharing files under
            // ApplicationBasePath.
            BasePath = Path.Combine(Path.GetTempPath(), "h013-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(BasePath);
            // The seed script is expected in a 013 folder beside the test assembly.
            string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "013", "seed.sql");
            Container = Stubs.PlatformBootstrap.Start(new Dictionary<string, string>
            {
                ["ApplicationBasePath"] = BasePath,
                ["SeedSql"] = seed,
                ["EmpirumServerUrl"] = "http://127.0.0.1:18923/",
                ["SilverbackTagsUrl"] = "http://127.0.0.1:18924/api/v1/tags",
            }, new[] { typeof(ServiceStoreUEMSettingsProvider).Assembly });
            // The change observers of the solution builder (registered by 001 in the Host): none here.
            Container.RegisterSingletonType<ISolutionBuilderChangeObserverFabric, NoChangeObservers>(false);
            // Host and port must agree with EmpirumServerUrl above, or the tests would inspect a
            // different server than the one the services call.
            Server = EmpirumServer.Find("127.0.0.1", 18923);
            // Emptying every collection lets tests assert exact counts, a single ActionLog entry
            // and an empty object table.
            Server.Objects.Clear();
            Server.Assignments.Clear();
            Server.GroupOptions.Clear();
            Server.PackageOptions.Clear();
            Server.ActionLog.Clear();
        }

        /// <summary>The group as the service store holds it.</summary>
        protected UEMAssignmentGroupDomain StoredGroup(Guid id) => new ServiceStoreAssignmentGroupService(Container).Get(id.ToString());

        /// <summary>Puts PC-001 (client 1001) and Phone-1 (client 1003) on the distribution server, and the two packages.</summary>
        protected void AddServerDevicesAndPackages()
        {
            // The last argument is the server object id: 1001 and 1003 are the ids the tests look
            // up, delete or expect in the log.
            Server.Add("Computer", "PC-001", null, new Dictionary<string, string> { ["Domain"] = "CORP", ["MACAddress"] = "00:11", ["IsDomain"] = "True" }, "1001");
            // Phone-1 has an empty domain and is not a domain member.
            Server.Add("Computer", "Phone-1", null, new Dictionary<string, string> { ["Domain"] = "", ["MACAddress"] = "00:33", ["IsDomain"] = "False" }, "1003");
            // Only Editor is marked InstallReady; Browser leaves that property out.
            Server.Add("Software", "Editor", null, new Dictionary<string, string> { ["GroupType"] = "Software", ["InstallReady"] = "true" }, "e5000000-0000-4000-8000-000000000001");
            Server.Add("Software", "Browser", null, new Dictionary<string, string> { ["GroupType"] = "Software" }, "e5000000-0000-4000-8000-000000000002");
        }

        /// <summary>
        /// The per-instance temporary directory given to the platform as ApplicationBasePath.
        /// </summary>
        protected string BasePath { get; }

        /// <summary>
        /// Returns no observers and ignores ForEach, so solution builder changes notify nothing
        /// during these tests.
        /// </summary>
        private sealed class NoChangeObservers : ISolutionBuilderChangeObserverFabric
        {
            public IEnumerable<ISolutionBuilderChangeObserver> GetSolutionBuilderChangeObservers => new ISolutionBuilderChangeObserver[0];

            public void ForEach(Action<ISolutionBuilderChangeObserver> action)
            {
            }
        }

        /// <summary>
        /// The container returned by the bootstrap; every service under test is built from it.
        /// </summary>
        protected DependencyContainer Container { get; }

        /// <summary>
        /// The server object that the services write to and the tests read back.
        /// </summary>
        protected EmpirumServer Server { get; }
    }
}
