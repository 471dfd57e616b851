/*
 * Checks small value types and helpers of the function engine: scaling and watchdog decisions,
 * executor paths, assembly identities and the executor's log configuration lookups. Each test
 * builds its values directly and compares the results, with no state shared between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.FunctionEngine.Contracts;
using Valnonex.FunctionEngine.Contracts.DataObjects;
using Valnonex.FunctionEngine.Contracts.Execution;
using Valnonex.FunctionEngine.Contracts.Lifecycle;
using Valnonex.FunctionEngine.Contracts.Messaging;
using Valnonex.FunctionEngine.Contracts.RealTime;
using Valnonex.FunctionEngine.Contracts.Watchdog;
using Xunit;

namespace Valnonex.Tests.Part012
{
    public class DecisionsAndIdentityTests
    {
        [Fact]
        public void Scaling_decisions_carry_a_target_only_for_scale_down()
        {
            Assert.Equal("None", ScalingDecision.NoAction.ToString());
            // Only ScaleDown names an executor, so ScaleUp leaves TargetExecutorId null.
            Assert.Null(ScalingDecision.ScaleUp("queue 12").TargetExecutorId);
            ScalingDecision down = ScalingDecision.ScaleDown("idle", 4);
            Assert.Equal(ScalingAction.ScaleDown, down.Action);
            Assert.Equal(4, down.TargetExecutorId);
            // ToString joins the action and the reason with ": ".
            Assert.Equal("ScaleDown: idle", down.ToString());
        }

        [Fact]
        public void Watchdog_decisions_compare_by_value_including_confirmation()
        {
            var target = new WatchTargetId(WatchTargetId.Names.IsoPoller);
            WatchdogDecision a = new WatchdogDecision.Step2SuspendResume(target, "silent");

            // A target built from the string "poll.iso" equals the one built from
            // WatchTargetId.Names.IsoPoller, and decisions with equal fields are equal.
            Assert.Equal(a, new WatchdogDecision.Step2SuspendResume(new WatchTargetId("poll.iso"), "silent"));
            // RequireConfirmation takes part in equality, so setting it alone makes two decisions
            // differ.
            Assert.NotEqual(a, new WatchdogDecision.Step2SuspendResume(target, "silent") { RequireConfirmation = true });
            Assert.IsType<WatchdogDecision.Suppressed>(new WatchdogDecision.Suppressed(target, EscalationStep.Step1Restart, SuppressReason.WarmUp));
        }

        [Fact]
        public void Executor_path_resolves_under_the_application_base()
        {
            var exe = new ExecutorPath("platform", "Executor.EXE");
            var dll = new ExecutorPath("platform", "Executor.dll");

            // FullPath joins the application base directory, the platform folder and the file
            // name.
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "platform", "Executor.EXE"), exe.FullPath);
            Assert.Equal(Path.Combine(exe.Directory, "shared"), exe.SharedDepsDirectory);
            Assert.Equal("platform", exe.PlatformRoot);
            // The ".EXE" suffix is accepted in upper case, while a .dll path is not executable.
            Assert.True(exe.IsExecutable);
            Assert.False(dll.IsExecutable);
        }

        [Fact]
        public void Assembly_identities_skip_empty_versions_and_match_names_ignoring_case()
        {
            List<AssemblyIdentity> list = AssemblyIdentity.ConvertToList(new Dictionary<string, string>
            {
                ["Newtonsoft.Json"] = "13.0.0.0",
                ["Unloaded"] = "",
            });

            // The entry with an empty version is dropped, and the kept name compares equal despite
            // its different letter case.
            Assert.Equal(new[] { new AssemblyIdentity("NEWTONSOFT.JSON", new Version(13, 0, 0, 0)) }, list);
            // The hash also ignores case, so such identities work as dictionary or set keys.
            Assert.Equal(new AssemblyIdentity("newtonsoft.json", new Version(13, 0, 0, 0)).GetHashCode(), list[0].GetHashCode());
            // A null dictionary gives an empty list.
            Assert.Empty(AssemblyIdentity.ConvertToList(null));
        }

        [Theory]
        [InlineData(WorkerType.RealTime, FunctionType.Singleton, "Singleton")]
        [InlineData(WorkerType.RealTime, FunctionType.Unknown, "RealTime")]
        [InlineData(WorkerType.Isolated, FunctionType.Unknown, "Isolated")]
        public void Log_config_key_singleton_wins_over_worker_class(WorkerType worker, FunctionType function, string key)
        {
            // A Singleton function yields "Singleton" whatever the worker type; otherwise the key
            // is the worker type's name.
            Assert.Equal(key, ExecutorLogConfigProvider.GetConfigKey(worker, function));
        }

        [Fact]
        public void Log_target_marks_framework_tasks()
        {
            Assert.Equal("|FX", ExecutorLogConfigProvider.GetLogTarget(TaskType.FunctionNetFramework));
            Assert.Equal("", ExecutorLogConfigProvider.GetLogTarget(TaskType.FunctionNetCore));
        }
    }
}
