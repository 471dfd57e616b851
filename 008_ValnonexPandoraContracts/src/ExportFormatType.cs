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
    }
}
