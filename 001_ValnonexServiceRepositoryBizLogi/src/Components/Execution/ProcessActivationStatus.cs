namespace Valnonex.ServiceRepository.BizLogic.Components.Execution
{
    /// <summary>
    /// Activation status of a workflow version as the engine reports it (stored in
    /// LastActivationStatus, the same values as ProcessActivationState).
    /// </summary>
    public enum ProcessActivationStatus
    {
        Activated = 1,
        NotActivated = 2
    }
}
