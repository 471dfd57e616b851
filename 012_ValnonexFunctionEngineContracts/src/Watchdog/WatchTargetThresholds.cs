using System;

namespace Valnonex.FunctionEngine.Contracts.Watchdog;

/// <summary>
/// Per-target threshold override. Engines tune these in WatchdogOptions to suppress noise on
/// targets that legitimately go quiet for longer than the default.
///
/// The PerTarget dictionary in WatchdogOptions maps the target id value to an override.
/// </summary>
public sealed class WatchTargetThresholds
{
    /// <summary>Liveness threshold — silence beyond this counts as an expired iteration.</summary>
    public TimeSpan IterationExpiredAfter { get; set; } = TimeSpan.FromSeconds(15);

    /// <summary>Progress threshold — silence beyond this counts as expired progress.</summary>
    public TimeSpan ProgressExpiredAfter { get; set; } = TimeSpan.FromMinutes(5);
}
