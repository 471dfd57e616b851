namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// How licence requirements are consolidated.
    /// </summary>
    public enum LicenseRequirementConsolidationAction
    {
        Ignore,
        EnforceCalculation,
        ExceptFromCalculation,
    }
}
