namespace Valnonex.FunctionEngine.Contracts.Watchdog;

/// <summary>
/// Escalation steps of the watchdog, lightest first.
/// </summary>
public enum EscalationStep
{
    Step1Restart = 1,
    Step2SuspendResume = 2,
    Step3ForcedRestart = 3,
}
