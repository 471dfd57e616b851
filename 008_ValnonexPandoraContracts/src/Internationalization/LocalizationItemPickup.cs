/*
 * A variant of generic data whose context pairs the class name with the item's Value. The item id
 * format is inherited unchanged.
 */
namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemPickup : LocalizationItemGenericData
    {
        protected override string GetLocalizationItemContext()
        {
            return DataClassName + " : " + Value;
        }

        protected override LocalizationItemType GetLocalizationItemType()
        {
            return LocalizationItemType.Pickup;
        }
    }
}
