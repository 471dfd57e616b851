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
        // Members the business logic (part 007) uses; a name for a level 008 already has takes its value.
        CSV = Csv,
        SPS = 1000,
        XLS = Excel,
    }
}
