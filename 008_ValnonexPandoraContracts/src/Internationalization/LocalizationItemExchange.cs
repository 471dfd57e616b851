/*
 * A flat record for exchanging one localization item: its id, its type as both number and name,
 * the base and translated text, the context and the applications.
 */
namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocalizationItemExchange
    {
        public string Id { get; set; }
        public int TypeEnum { get; set; }
        public string BaseValue { get; set; }
        public string Translated { get; set; }
        public string Type { get; set; }
        public string Context { get; set; }
        public string Applications { get; set; }
    }
}
