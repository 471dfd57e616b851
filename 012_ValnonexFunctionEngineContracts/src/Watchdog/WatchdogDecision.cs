namespace Valnonex.FunctionEngine.Contracts.Watchdog;

/// <summary>
/// Outcome of a single watchdog policy evaluation against a target snapshot. The engine's
/// evaluation loop dispatches on the concrete type — see subtype doc-comments for the
/// distinguishing pattern.
///
/// Step1Restart takes the (TargetId, Reason) parameter shape.
///
/// All subtypes are records so callers can pattern-match exhaustively. None is
/// declared as a sealed record (not a singleton) to keep pattern matching uniform —
/// `decision is WatchdogDecision.None { }` and `decision is Step1Restart { ... }` read
/// the same.
/// </summary>
public abstract record WatchdogDecision
{
    /// <summary>No action this tick. Either policy Disabled or no threshold crossed.</summary>
    public sealed record None : WatchdogDecision;

    /// <summary>Step 1: graceful app-pool restart request.</summary>
    public sealed record Step1Restart(WatchTargetId TargetId, string Reason) : WatchdogDecision;

    /// <summary>Step 2 candidate: suspend then resume the app pool. Some configurations
    /// require explicit operator confirmation.</summary>
    public sealed record Step2SuspendResume(WatchTargetId TargetId, string Reason) : WatchdogDecision
    {
        /// <summary>
        /// Init-only and outside the positional parameters, so it defaults to false, is set with an
        /// object initializer and is left out of Deconstruct. Record equality still compares it, so
        /// two decisions that differ only here are not equal.
        /// </summary>
        public bool RequireConfirmation { get; init; }
    }

    /// <summary>Step 3: forced restart. Heaviest intervention.</summary>
    public sealed record Step3ForcedRestart(WatchTargetId TargetId, string Reason) : WatchdogDecision;

    /// <summary>Evaluator decided not to act — transition recorded for audit.</summary>
    public sealed record Suppressed(WatchTargetId TargetId, EscalationStep Step, SuppressReason Reason) : WatchdogDecision;
}
