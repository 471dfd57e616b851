namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The confirmation of licence requirements.
    /// </summary>
    public enum LicenseRequirementConfirmationAction
    {
        Accept,
        Reject,
        Reset,
    }
}
