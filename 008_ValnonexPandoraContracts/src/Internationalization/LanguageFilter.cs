/*
 * Three language filters: Ui at 0 as the default, Email at 1 and All at 2.
 */
namespace Valnonex.Pandora.Contracts.Internationalization
{
    public enum LanguageFilter
    {
        Ui,
        Email,
        All
    }
}
