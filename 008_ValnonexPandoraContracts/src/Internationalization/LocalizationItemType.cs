/*
 * Numbers localization item kinds 0 to 7 in order, from LocalizationString to SystemData. The five
 * aliases reuse those values; EnumValueDisplayName, for example, is RelationAttribute's 3, so
 * ToString on such a value may give either name.
 */
namespace Valnonex.Pandora.Contracts.Internationalization
{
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
        // Names the business logic (part 007) uses for the same kinds.
        ClassDisplayName = DataDefinitionDisplayName,
        EnumValueDisplayName = RelationAttribute,
        GenericData = Data,
        String = LocalizationString,
        TypeDisplayName = ConfigurationItemDisplayName,
    }
}
