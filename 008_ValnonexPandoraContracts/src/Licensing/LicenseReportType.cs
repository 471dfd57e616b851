namespace Valnonex.Pandora.Contracts.Licensing
{
    /// <summary>
    /// Numbering starts at 1, so 0 is not a format.
    /// </summary>
    public enum LicenseReportType
    {
        Pdf = 1,
        Dat = 2,
        Html = 3
    }
}
