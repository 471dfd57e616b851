/*
 * Reuses the attribute display-name context and item id, and changes only the reported type to
 * relation attribute.
 */
namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemRelationDisplayName:LocalizationItemAttrDisplayName
    {
        protected override LocalizationItemType GetLocalizationItemType()
        {
                return LocalizationItemType.RelationAttribute;
        }
    }
}
