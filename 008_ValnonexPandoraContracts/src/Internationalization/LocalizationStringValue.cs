/*
 * Holds one translation as a language id plus its text.
 */
namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationStringValue
    {
        public LocalizationStringValue()
        {

        }

        /// <summary>
        /// A null original leaves an empty value, with Lcid 0 and Value null, instead of throwing.
        /// </summary>
        public LocalizationStringValue(LocalizationStringValue original)
        {
            if (original == null)
            {
                return;
            }

            this.Lcid = original.Lcid;
            this.Value = original.Value;
        }

        public int Lcid { get; set; }
        public string Value { get; set; }
    }
}
