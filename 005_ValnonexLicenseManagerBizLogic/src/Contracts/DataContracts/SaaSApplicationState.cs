namespace Valnonex.Contracts.LicenseManagement.DataContracts
{
    /// <summary>
    /// The review state of a SaaS application.
    /// </summary>
    public enum SaaSApplicationState
    {
        Discovered,
        InReview,
        BusinessEvaluation,
        Sanctioned,
        Disqualified,
        Deprecated,
        Archived,
    }
}
