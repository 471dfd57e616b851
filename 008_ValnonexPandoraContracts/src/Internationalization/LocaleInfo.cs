/*
 * Holds a locale's formatting patterns as strings under one LanguageTag: short and long date and
 * time, and positive and negative number and currency forms, plus native name and region code.
 */
namespace Valnonex.Pandora.Contracts.Internationalization
{
    public class LocaleInfo
    {
        public string LanguageTag { get; set; }
        public string ShortDate { get; set; }
        public string LongDate { get; set; }
        public string ShortTime { get; set; }
        public string LongTime { get; set; }
        public string NumberPositive { get; set; }
        public string NumberNegative { get; set; }
        public string CurrencyPositive { get; set; }
        public string CurrencyNegative { get; set; }
        public string NativeName { get; set; }
        public int AssociatedRegionCode { get; set; }
    }
}
