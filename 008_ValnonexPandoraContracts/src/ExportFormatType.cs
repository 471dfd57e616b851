namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// No member is 0, so an unset format matches no named format.
    /// </summary>
    public enum ExportFormatType
    {
        Xml = 1,
        Csv = 2,
        Excel = 3,
        // Members the business logic (part 007) uses.
        CSV = 1000,
        SPS = 1001,
        XLS = 1002,
    }
}
