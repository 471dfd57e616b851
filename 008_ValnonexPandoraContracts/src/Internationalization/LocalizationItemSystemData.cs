/*
 * A variant of generic data for system values. Its context drops the Data : prefix and reads class
 * : attribute, while the item id format is inherited.
 */
namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemSystemData:LocalizationItemGenericData
    {
        protected override string GetLocalizationItemContext()
        {
            return DataClassName + " : " + DataAttributeName;
        }

        protected override LocalizationItemType GetLocalizationItemType()
        {
                return LocalizationItemType.SystemData;
        }
    }
}
