using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using talnerex.LicenseManager.BizLogic;
using Valnonex.Hosting;
using Valnonex.LicenseManager.BizLogic.Services;

namespace Valnonex.Tests.Part005
{
    /// <summary>
    /// Starts the platform as the Host does (the module's registrator registers its services), with the
    /// seed SQL of tests/005, fresh folders for the catalogue inbox and the data-processing queues, and an
    /// empty record of the legacy engine's steps.
    /// </summary>
    public abstract class Part005Fixture
    {
        protected Part005Fixture()
        {
            BasePath = Path.Combine(Path.GetTempPath(), "h005-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(BasePath);
            string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "005", "seed.sql");
            Container = Stubs.PlatformBootstrap.Start(new Dictionary<string, string>
            {
                ["ApplicationBasePath"] = BasePath,
                ["SeedSql"] = seed,
                ["talnerex.LicenseManager-inboxPath"] = Path.Combine(BasePath, "lis-inbox"),
                ["DataProcessing.DataPath"] = Path.Combine(BasePath, "data"),
                ["LIS.ServerHostUrl"] = "http://127.0.0.1:18415/",
                ["LIS.CurrentProductVersion"] = "2025.1",
            }, new[] { typeof(Valnonex.ServiceRepository.Contracts.Components.Monitoring.IWorkflowInstanceEventHandler).Assembly, typeof(ADDemandsService).Assembly });
            EngineCalls.Clear();
        }

        protected string BasePath { get; }

        protected DependencyContainer Container { get; }

        protected static string[] Steps => EngineCalls.Snapshot();

        /// <summary>Holds a named mutex on another thread until the returned handle is disposed.</summary>
        protected static IDisposable HoldMutex(string name)
        {
            var taken = new ManualResetEventSlim();
            var release = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                using (var mutex = new Mutex(false, name))
                {
                    mutex.WaitOne();
                    taken.Set();
                    release.Wait();
                    mutex.ReleaseMutex();
                }
            });
            thread.Start();
            taken.Wait();
            return new Releaser(() => { release.Set(); thread.Join(); });
        }

        private sealed class Releaser : IDisposable
        {
            private readonly Action _release;

            public Releaser(Action release) => _release = release;

            public void Dispose() => _release();
        }
    }
}
