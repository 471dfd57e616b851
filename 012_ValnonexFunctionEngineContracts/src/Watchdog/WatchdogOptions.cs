using System;
using System.Collections.Generic;

namespace Valnonex.FunctionEngine.Contracts.Watchdog;

/// <summary>
/// Engine-side runtime options for the watchdog. Each engine has its own — no settings are
/// shared cross-engine.
///
/// Placed under FunctionEngine.Contracts/Watchdog/ so engines can pull in the options type
/// without referencing the watchdog implementation.
/// </summary>
public sealed class WatchdogOptions
{
    /// <summary>Master enable switch — engine-wide. Layered with Policy for fine-grained control.</summary>
    public bool Enabled { get; set; } = true;

    /// <summary>Baseline mode.</summary>
    public WatchdogPolicyKind Policy { get; set; } = WatchdogPolicyKind.Default;

    /// <summary>How often the tracking pass runs.</summary>
    public TimeSpan TrackInterval { get; set; } = TimeSpan.FromSeconds(5);

    /// <summary>
    /// Grace window from engine boot before any step is allowed to fire. Suppresses false positives
    /// during normal engine / app-pool startup.
    /// </summary>
    public TimeSpan WarmUpPeriod { get; set; } = TimeSpan.FromSeconds(120);

    /// <summary>Cadence approaching Step1.</summary>
    public TimeSpan Step1Interval { get; set; } = TimeSpan.FromSeconds(60);

    /// <summary>Cadence approaching Step2.</summary>
    public TimeSpan Step2Interval { get; set; } = TimeSpan.FromMinutes(5);

    /// <summary>Cadence approaching Step3 (force-restart, last-resort).</summary>
    public TimeSpan Step3Interval { get; set; } = TimeSpan.FromMinutes(30);

    /// <summary>Base threshold set applied to every target unless overridden in <see cref="PerTarget"/>.</summary>
    public WatchTargetThresholds Defaults { get; set; } = new WatchTargetThresholds();

    /// <summary>
    /// Per-target overrides keyed by the target id value. Empty by default; engines
    /// that need to guard a specific target with non-default thresholds add an entry.
    /// <see cref="Defaults"/> apply to any target id not listed here.
    /// </summary>
    public Dictionary<string, WatchTargetThresholds> PerTarget { get; set; } = new Dictionary<string, WatchTargetThresholds>();
}
