namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// Whether the licence requirement processing waits for its next run or is processing.
    /// </summary>
    public enum ProcessingState
    {
        WaitingNext,
        Processing,
    }
}
