namespace Valnonex.Pandora.Contracts.Licensing
{
    /// <summary>
    /// Numbering starts at 1, so 0 is not a format.
    /// </summary>
    public enum LicenseReportType
    {
        Pdf = 1,
        Dat = 2,
        Html = 3,
        // Members the business logic (part 007) uses.
        m42ServiceManager = 1000,
        m42TestReport = 1001,
    }
}
