namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The outcome of the validation of a licence.
    /// </summary>
    public enum LicenseValidationResult
    {
        Undefined,
        Valid,
        Invalid,
        InvalidDueToAssociated,
        InvalidFromUpgrade,
    }
}
