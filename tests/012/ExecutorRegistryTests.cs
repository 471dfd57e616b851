/*
 * Checks the executor registry on two fronts. Ids are matched without regard to case, so "ab12"
 * and "Ab12" both reach the entry registered as "AB12". Terminal entries whose stop time lies past
 * the retention are dropped by a purge that runs no more often than every 30 seconds.
 */
using System;
using System.Linq;
using System.Threading;
using Valnonex.FunctionEngine.Contracts.Execution;
using Xunit;

namespace Valnonex.Tests.Part012
{
    public class ExecutorRegistryTests
    {
        [Fact]
        public void Register_get_update_remove_and_list()
        {
            IExecutorRegistry registry = new ExecutorRegistry();
            registry.Register(new ExecutorEntry { Id = "AB12", Type = "isolation", Status = "Running" });
            registry.Register(new ExecutorEntry { Id = "CD34", Type = "realtime" });

            registry.Update("ab12", e => e.ActiveTasks = 3);
            Assert.True(registry.TryGet("Ab12", out ExecutorEntry entry));
            Assert.Equal(3, entry.ActiveTasks);

            registry.Remove("CD34");
            Assert.Equal(new[] { "AB12" }, registry.GetAll().Select(e => e.Id));
        }

        [Fact]
        public void Terminal_entries_stopped_past_retention_are_purged_at_most_every_30_seconds()
        {
            var registry = new ExecutorRegistry();
            DateTime longAgo = DateTime.UtcNow.AddMinutes(-10);
            registry.Register(new ExecutorEntry { Id = "old-stopped", Status = "Stopped", StoppedAt = longAgo });
            registry.Register(new ExecutorEntry { Id = "old-failed-no-stop-time", Status = "Failed" });
            registry.Register(new ExecutorEntry { Id = "recently-completed", Status = "Completed", StoppedAt = DateTime.UtcNow.AddMinutes(-1) });
            // A Running entry stays even with an old stop time, and a Failed entry with no stop
            // time also stays, so only "old-stopped" qualifies for removal.
            registry.Register(new ExecutorEntry { Id = "running", Status = "Running", StartedAt = longAgo, StoppedAt = longAgo });

            Assert.Equal(4, registry.GetAll().Count);

            // Sleeping 31 seconds passes the purge interval so the next GetAll may purge; the test
            // takes over half a minute.
            Thread.Sleep(TimeSpan.FromSeconds(31));

            Assert.Equal(new[] { "old-failed-no-stop-time", "recently-completed", "running" },
                registry.GetAll().Select(e => e.Id).OrderBy(i => i, StringComparer.Ordinal));
        }
    }
}
