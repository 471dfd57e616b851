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
        SystemData,
        // Members the business logic (part 007) uses.
        ClassDisplayName = 1000,
        EnumValueDisplayName = 1001,
        GenericData = 1002,
        String = 1003,
        TypeDisplayName = 1004,
    }
}
