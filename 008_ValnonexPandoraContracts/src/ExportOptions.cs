namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// OnlyObject is 0, so the default exports no relations or localization.
    /// </summary>
    public enum ExportOptions
    {
        OnlyObject = 0,
        OnlyMnRelations = 1,
        ObjectAndMnRelations = 2,
        ObjectAndLocalizationAndMnRelations = 3,
        OnlyProperty = 4,
        PropertyAndMnRelations = 5,
    }
}
