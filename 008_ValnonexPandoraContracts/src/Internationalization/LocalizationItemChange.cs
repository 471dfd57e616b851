/*
 * Describes one localization change from a current value to a new value. The string property
 * returns the change type's enum member name.
 */
namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemChange
    {
        public string Id { get; set; }
        public string Current { get; set; }
        public string ChangeTo { get; set; }
        public LocalizationItemChangeType LocalizationItemChangeType { get; set; }
        public string LocalizationItemChangeTypeString
        {
            get
            {
                return this.LocalizationItemChangeType.ToString();
            }
        }
    }
}
