/*
 * Holds export scope values from 0 to 6 and, from bit 8 upward, one-bit option values.
 */
namespace Valnonex.Pandora.Contracts
{
    public enum ExportOptions
    {
        OnlyObject = 0,
        OnlyMnRelations = 1,
        ObjectAndMnRelations = 2,
        ObjectAndLocalizationAndMnRelations = 3,
        OnlyProperty = 4,
        PropertyAndMnRelations = 5,
        // Members the business logic (part 007) uses.
        AbsoluteReferenceIds = 1 << 8,
        ExportAllFragmentColumns = 1 << 9,
        Full = 1 << 10,
        Material = 1 << 11,
        Meta = 1 << 12,
        /// <summary>
        /// None is a set bit (8192), not zero; OnlyObject is the zero value.
        /// </summary>
        None = 1 << 13,
        Partial = 1 << 14,
        WithRelatedBinary = 1 << 15,
        Xml = 1 << 16,
        XmlForInstalledObject = 1 << 17,
        XmlForInstalledProperty = 1 << 18,
        XmlWithLocalization = 1 << 19,
        XmlWithoutMetaAttributes = 1 << 20,
    }
}
