namespace Valnonex.Pandora.Contracts.Internationalization
{
    /// <summary>
    /// The kind of localized text.
    /// </summary>
    public enum LocalizationItemType
    {
        LocalizationString,
        DataDefinitionDisplayName,
        AttributeDisplayName,
        RelationAttribute,
        ConfigurationItemDisplayName,
        Pickup,
        Data,
        SystemData
    }
}
