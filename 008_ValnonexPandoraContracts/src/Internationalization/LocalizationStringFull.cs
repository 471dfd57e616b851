/*
 * Adds translations to a localization string. IsGlobalString is true exactly when ObjectId is
 * null, not when it holds Guid.Empty.
 */
namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationStringFull : LocalizationString
    {
        public bool IsGlobalString
        {
            get
            {
                return !this.ObjectId.HasValue;
            }
        }

        public LocalizationStringValue[] Translations { get; set; }
    }
}
